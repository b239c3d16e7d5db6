/*
 * Fills a trick popup from a CheapTrick: the amount through AmountFormat (5 gives "+5" by
 * default), the translated name and description, and the image from the TrickVisual found by
 * TrickID.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockTrick : UnlockWindow 
{
	[Header("Unlock Trick")]
	public Text Name;
	public Text Description;
	public Text Amount;

	private CheapTrick trickD;

	public string AmountFormat = "+{0}";

	protected override void Setup(object obj)
	{
		base.Setup(obj);

		if(obj is CheapTrick)
		{
			trickD = null;
			trickD = (CheapTrick)obj;
			// The visual is only used for the image below.
			TrickVisual tv = Delegator.I.TryGetTrickVisuals().FindVisual(trickD.TrickID);

			if(Amount)
				Amount.text = string.Format(AmountFormat, trickD.AmountOnUnlock.ToString());

			if(Name)
				Name.text = Translation.Translate(trickD.TrickName);

			if(Description)
				Description.text = Translation.Translate(trickD.TrickDescription);


			if(UnlockImage)
				UnlockImage.sprite = tv.Descriptive;
		}
		else
		{
			Debug.LogError("What did you try to feed me? >:( ME SMASH NOW! " + ((obj == null) ? "NULL" : obj.GetType().ToString()));
		}
	}

}
