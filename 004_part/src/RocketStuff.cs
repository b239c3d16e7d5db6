/*
 * Hands the rocket's thrusters, wobble object, particle emitters and flame and smoke renderers to
 * the scene handler singleton. It then applies the current level's mass, drag and angular drag to
 * this object's rigidbody and sets every child rigidbody's local y to the level's thruster height.
 * All of this happens once in Start, so the scene handler and the current level must already
 * exist.
 */
using System;
using UnityEngine;

[Serializable]
public class RocketStuff : MonoBehaviour {

    public Rigidbody MainThruster;
    public Rigidbody RightThruster;
    public Rigidbody LeftThruster;
    public GameObject WobbleObject;

    public Renderer FlameObject;

	public ParticleEmitter ThrustEmitter;
	public ParticleEmitter ThrustSmokeEmitter;

	public Renderer RightFlameRenderer;
	public Renderer RightSmokeRenderer;
	public Renderer LeftFlameRenderer;
	public Renderer LeftSmokeRenderer;
	
	public virtual void Start () {
		Scenehandler.instance.MainThruster = MainThruster;
		Scenehandler.instance.RightThruster = RightThruster;
		Scenehandler.instance.LeftThruster = LeftThruster;
		Scenehandler.instance.WobbleObject = WobbleObject;
		Scenehandler.instance.ThrustEmitter = ThrustEmitter;
		Scenehandler.instance.ThrustSmokeEmitter = ThrustSmokeEmitter;

		Scenehandler.instance.FlameObject = FlameObject;
		Scenehandler.instance.RightFlameRenderer = RightFlameRenderer;
		Scenehandler.instance.LeftFlameRenderer = LeftFlameRenderer;
		Scenehandler.instance.RightSmokeRenderer = RightFlameRenderer;//why so wrong? when designing Level the mesh emitters cant attach straight to renderers
		Scenehandler.instance.LeftSmokeRenderer = LeftFlameRenderer;// i have them in dumb groups just to make it easier on myself

		// The cast requires the game's current level to be a Level.
		GetComponent<Rigidbody>().mass = ((Level)Game.I.lvl).Mass;
        GetComponent<Rigidbody>().drag = ((Level)Game.I.lvl).Drag;
        GetComponent<Rigidbody>().angularDrag = ((Level)Game.I.lvl).AngularDrag;

        Component[] rgs;
        int rg;
        // Unity's GetComponentsInChildren also returns this object's own rigidbody, so its local y
        // is moved too.
        rgs = gameObject.GetComponentsInChildren(typeof(Rigidbody));
        for (rg = 0; rg < rgs.Length; rg++) {
            float hm;
            Vector3 fp;
            hm = ((Level)Game.I.lvl).thrusterYposition;
            fp = rgs[rg].transform.localPosition;
            fp.y = hm;
            rgs[rg].transform.localPosition = fp;
        }
    }
    public virtual void Main() {
    }
}
