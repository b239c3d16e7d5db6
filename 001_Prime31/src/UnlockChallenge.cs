/*
 * Fills a challenge popup from a ChallengeUnlock. It takes the title from the challenge and picks
 * the description from the unlock's state. READY and EXPIRED share the same text, RUNNING has its
 * own, and WAIT shows a countdown.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockChallenge : UnlockWindow 
{
	[Header("Unlock Challenge")]
	public Text ChallengeName;
	public Text ChallengeDescription;

	private ChallengeUnlock unlock;

	public string ReadyTranslation = "CHALLENGE_POPUP_DESCRIPTION_READY";
	public string WaitTranslation = "CHALLENGE_POPUP_DESCRIPTION_WAIT";


	protected override void Setup(object obj)
	{
		base.Setup(obj);

		// The as cast turns any other type into null, which goes to the error log instead of the
		// fields.
		unlock = obj as ChallengeUnlock;

		if(unlock != null)
		{
			if(ChallengeName)
				ChallengeName.text = Translation.Translate(unlock.Challenge.Name);

			if(ChallengeDescription)
			{
				switch(unlock.State)
				{
				case ChallengeUnlock.CHALLENGE_UNLOCK.READY:
					if(string.IsNullOrEmpty(unlock.Challenge.ChallengeCustomDescription))
						ChallengeDescription.text = Translation.Translate(ReadyTranslation);
					else
						ChallengeDescription.text = Translation.Translate(unlock.Challenge.ChallengeCustomDescription);
					break;
				// EXPIRED shows the same text as READY: the challenge's custom description if it
				// has one, else the ReadyTranslation key.
				case ChallengeUnlock.CHALLENGE_UNLOCK.EXPIRED:
						if(string.IsNullOrEmpty(unlock.Challenge.ChallengeCustomDescription))
							ChallengeDescription.text = Translation.Translate(ReadyTranslation);
						else
							ChallengeDescription.text = Translation.Translate(unlock.Challenge.ChallengeCustomDescription);
					break;
				case ChallengeUnlock.CHALLENGE_UNLOCK.RUNNING:
					ChallengeDescription.text = Translation.Translate(unlock.Challenge.RunningDescription);
					break;
				case ChallengeUnlock.CHALLENGE_UNLOCK.WAIT:
					// The remaining time is StartTime minus current UTC ticks. For example,
					// 36,000,000,000 ticks is one hour. It is placed into the translated
					// WaitTranslation text through string.Format.
					ChallengeDescription.text = string.Format(Translation.Translate(WaitTranslation), DataMaster.I.TimeSpanToText(new System.TimeSpan(unlock.Challenge.StartTime - DataMaster.UtcNow.Ticks), true));
					break;
				}
			}

			// The sprite is only replaced when the challenge has an image; otherwise the prefab's
			// image stays.
			if(UnlockImage && unlock.Challenge.ChallengeImage)
				UnlockImage.sprite = unlock.Challenge.ChallengeImage;

			
		}
		else
		{
			Debug.LogError("What did you try to feed me? >:( ME SMASH NOW! " + ((obj == null) ? "NULL" : obj.GetType().ToString()));
		}

	}


	public override void Clicked()
	{
		base.Clicked();

	}

}
