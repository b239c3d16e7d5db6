/*
 * Every UpdateInterval after StartTrail runs, projects this object's position (read as a screen
 * point) into the world at Depth, hands it to LRenderer and tints MaterialUsed. Start sets LookAt
 * as the renderer's look-at target, or the main camera when LookAt is unset. ResetTrail clears the
 * renderer and stops the loop.
 */
using UnityEngine;
using System.Collections;
public class UITrailPointForAnchor : MonoBehaviour
{
    [Header("Works only with animation")]
    public LRenderer LRenderer;
	public Transform LookAt;

    private int nameID;
    public Material MaterialUsed;
    public float UpdateInterval = 0.1f;
    public float Depth = 15;
    Coroutine ur;
	[Header("For fading stupid tutorial lines :|")]
	public string ShaderColorName ="_Tint";
	public Color _TintColor = Color.white;

	void Start()
	{
		if (LookAt) 
		{
			LRenderer.LookAtTarget = LookAt;
		} 
		else 
		{
			LRenderer.LookAtTarget = Camera.main.transform;
		}
        if (MaterialUsed != null)
        {
			// The property ID is cached only when a material is assigned, and the loop uses it
			// only in that case.
			nameID = Shader.PropertyToID(ShaderColorName);
        }
    }

    public void StartTrail()
    {
        ur = StartCoroutine(updateRoutine());
    }


    public void ResetTrail()
    {
        LRenderer.ClearLR();
        StopCoroutine(ur);
    }

    IEnumerator updateRoutine()
    {
        while (true)
        {
            if (MaterialUsed)
            {
				MaterialUsed.SetColor(nameID, _TintColor );
            }

            Vector3 p = transform.position;

            p = Camera.main.ScreenToWorldPoint(new Vector3 (p.x, p.y, Depth));
            Debug.DrawRay(p, Vector3.up, Color.red, UpdateInterval);
            LRenderer.TrailModeCalc(p);
            yield return new WaitForSeconds(UpdateInterval);
        }
    }
}
