using UnityEngine;

/// <summary>
/// The language choice that UIHelper opens on first start and from the options. Each flag button
/// calls SelectLanguage with its language number (from 1, the order of LanguageFlagSprites), and
/// the confirm button calls Confirm. When asked, confirming also records the consent age.
/// </summary>
public class LanguageSelectionPopup : MonoBehaviour
{
	public Sprite[] LanguageFlagSprites;
	[Tooltip("Shown only when the popup may be closed without choosing.")]
	public GameObject CancelButton;
	[Tooltip("Shown only when the consent age is asked.")]
	public GameObject ConsentAgeRoot;

	Delegator.Action onClosed;
	bool askConsentAge;

	public void Open(Delegator.Action onClosed, bool cancellable, bool askConsentAge)
	{
		this.onClosed = onClosed;
		this.askConsentAge = askConsentAge;
		if (CancelButton)
			CancelButton.SetActive(cancellable);
		if (ConsentAgeRoot)
			ConsentAgeRoot.SetActive(askConsentAge);

		gameObject.SetActive(true);
		transform.SetAsLastSibling();
	}

	public void SelectLanguage(int language)
	{
		Translation.I.SetLanguage(language);
	}

	public void Confirm()
	{
		if (askConsentAge)
			PlayerPrefs.SetInt("ConsentAge", 1);
		close();
	}

	public void Cancel()
	{
		close();
	}

	void close()
	{
		gameObject.SetActive(false);
		Delegator.Action closed = onClosed;
		onClosed = null;
		if (closed != null)
			closed();
	}
}
