/*
 * Plays a one-shot effect when a caller starts ShowStuff as a coroutine, since Start does nothing.
 * ShowStuff turns on the emitters and fades the renderer's material alpha. It then schedules this
 * object's destruction and stops the emitters after ShowTime.
 */
using UnityEngine;

[System.Serializable]
public class ShowEffect : MonoBehaviour
{
	public ParticleEmitter LParticles;
	public ParticleSystem SParticles;
	public int SPCount;
	
	//Destroy
	public float DestroyTimer= 3;
	public float AlphaFadeTime=1;

	public float ShowTime;
	
	public void Start ()
	{
	}

	public System.Collections.IEnumerator ShowStuff(Vector3 p)
	{
		if(LParticles)LParticles.emit=true;
		
		if(SParticles)
		{
			// The burst is placed at offset p from this object's position, not at the particle
			// system's own spot.
			SParticles.gameObject.transform.position = transform.position+p;
			SParticles.Emit(SPCount);
		}
        
		if (AlphaFadeTime > 0)
		{
			Material m = (gameObject.GetComponent(typeof(Renderer)) as Renderer).material;
			
			float at = AlphaFadeTime;
			float orga = m.color.a;
			while (at > 0)
			{
				
				// Each step of about 1/30 s removes orga * step / AlphaFadeTime, so alpha nears
				// zero as the timer runs out; e.g. with AlphaFadeTime 1 and starting alpha 1,
				// about 0.033 is removed per step over roughly 30 steps.
				float  a = m.color.a-orga/(AlphaFadeTime/0.033333335f);
				Color c = m.color;
				
				c.a = a;
				m.color = c;
				
				yield return new WaitForSeconds (0.033333335f);
				at -= 0.033333335f;
			}
		}
		
		// A positive DestroyTimer schedules destruction of this object; the emitters are then
		// stopped after ShowTime.
		if (DestroyTimer > 0)
		{
			Destroy(gameObject, DestroyTimer);
		}
			
			yield return new WaitForSeconds (ShowTime);
		if(LParticles)LParticles.emit=false;
		
		if(SParticles)SParticles.Stop();
	}
}
