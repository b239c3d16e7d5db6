/*
 * Plays star particles from a finished level's map node to NextUnlockHandler's StarTarget. It
 * counts DataMaster.UnEarnedtrophies down by one for each particle that arrives. Setup stores the
 * StarsEarned data and Start parents the popup to that level's node. Interrupt and the emitter's
 * stop both clear the count.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class UnlockLevelComplete : UnlockBase 
{
	[SoundGroup]
	public string AudioToPlay;

	private PlayerData.StarsEarned lastLevel;
	private ParticleController particleController;

	public float WaitBeforeStart = 0.5f;

	public float IsDoneAfter = 2.5f;

	void Start()
	{
		LevelNode myNode = LevelNodeHandler.I.Nodes.Find(o =>(o.Data.LevelNumber == lastLevel.LevelNumber));

		// If no node matches, the popup stays under its current parent.
		if(myNode != null && myNode.gameObject)
		{
			transform.SetParent(myNode.gameObject.transform, false);
			transform.localPosition = Vector2.zero;
		}
			



	}

	public override void AfterLaunch()
	{
		gameObject.SetActive(true);
		IsActive = true;

		StartCoroutine(DoUnlockThings());
	}

	protected override void Setup(object data)
	{

		lastLevel = data as PlayerData.StarsEarned;
	}

	IEnumerator DoUnlockThings()
	{
		yield return new WaitForSeconds(WaitBeforeStart);

		// If the particle system can't be set up, no stars fly, but the popup still waits and
		// ends.
		if(UIParticleHandler.I.InitShuriken("STAR_LEVEL_UNLOCKED", "MapCamera", out particleController))
		{
			GameObject star = NextUnlockHandler.I.StarTarget;

			particleController.SetOriginWorldPosition(gameObject.transform.position);
			particleController.SetTargetLocalPosition(star.transform.position);
			particleController.OnParticleReachedTarget += deductFakeTrophy;
			// Zeroing on stop clears any count left by particles that never reached the target.
			particleController.OnParticleEmiterStop += resetFakeTrophies;
			// One particle is emitted per unearned trophy. With 3, each arrival decrements and
			// plays the sound: 3, 2, 1, 0.
			particleController.StartEmiter(DataMaster.I.UnEarnedtrophies);


		}



		yield return new WaitForSeconds(IsDoneAfter);

		IsActive = false;
		gameObject.SetActive(false);
	}

	void deductFakeTrophy(ParticleController controller)
	{
		DataMaster.I.UnEarnedtrophies--;

		MasterAudio.PlaySound(AudioToPlay);


	}

	void resetFakeTrophies()
	{
		DataMaster.I.UnEarnedtrophies = 0;
	}

	public override void Stop()
	{
		base.Stop();
	}

	public override void Interrupt()
	{
		// Base Interrupt deactivates the object and adds it for reuse. The emitter is then
		// stopped, and the next-unlock button is refreshed after the count is cleared.
		base.Interrupt();
		if(particleController)
		{
			particleController.StopEmiter();
		}


		DataMaster.I.UnEarnedtrophies = 0;
		NextUnlockHandler.I.UpdateNextUnlock();
	}
}
