using UnityEngine.UI;

/// <summary>
/// A Text set from a translation ID and one parameter that fills its {0}; listeners such as
/// CopyTextFromOurUIText get each new text.
/// </summary>
public class OurUIText : Text
{
	public event System.Action<string> OnTextChanged;

	/// <summary>
	/// An ID without a translation is used as the text itself, so a text that is already
	/// translated can be passed too. An empty parameter leaves the text unformatted.
	/// </summary>
	public void SetText(string textID, string parameter)
	{
		string translated = Translation.Translate(textID);
		text = string.IsNullOrEmpty(parameter) ? translated : string.Format(translated, parameter);

		if (OnTextChanged != null)
			OnTextChanged(text);
	}
}
