/*
 * Marks a newly unlocked level on the map node, plays a sound and hides itself after a set time.
 * Setup stores the level number before AfterLaunch activates the object, so Start can find and
 * parent to the matching node.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class UnlockLevel : UnlockBase
{
	private int levelNumber;

	[SoundGroup]
	public string AudioToPlay;
	public float AudioToPlayDelay = 0.25f;

	public float WaitBeforeStart = 0.5f;

	public float IsDoneAfter = 2.5f;

	private void Start()
	{
		if(LevelNodeHandler.I)
		{
			LevelNode myNode = LevelNodeHandler.I.Nodes.Find(o =>(o.Data.LevelNumber == levelNumber));
			transform.SetParent(myNode.gameObject.transform, false);
			transform.localPosition = Vector2.zero;

		} else Interrupt();
	}

	/// <summary>
	/// Both coroutines wait WaitBeforeStart first. With defaults the sound plays at 0.75 s and the
	/// popup ends at 3 s.
	/// </summary>
	public override void AfterLaunch()
	{
		gameObject.SetActive(true);
		IsActive = true;

		StartCoroutine(DoUnlockThings());
		StartCoroutine(PlaySound());
	}

	protected override void Setup (object data)
	{

		PlayerData.LevelUnlock myData = data as PlayerData.LevelUnlock;
		levelNumber = myData.LevelNumber;


	}

	IEnumerator PlaySound()
	{
		yield return new WaitForSeconds(WaitBeforeStart);

		yield return new WaitForSeconds(AudioToPlayDelay);
		MasterAudio.PlaySound(AudioToPlay);
	}

	IEnumerator DoUnlockThings()
	{
		yield return new WaitForSeconds(WaitBeforeStart);

		yield return new WaitForSeconds(IsDoneAfter);

		// Clearing IsActive lets UnlockManager's popup loop dequeue the next entry.
		IsActive = false;
		gameObject.SetActive(false);
	}


}
