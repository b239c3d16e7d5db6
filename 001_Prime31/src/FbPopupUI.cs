using UnityEngine;
using UnityEngine.UI;

/// <summary>The share popup: shows the share text; the result screens wait while it is up (I != null).</summary>
public class FbPopupUI : MonoBehaviour
{
	public static FbPopupUI I;

	public Text MessageText;
	string message;

	void Awake()
	{
		I = this;
	}

	void OnDestroy()
	{
		if (I == this)
			I = null;
	}

	public void Setup(string shareText)
	{
		message = shareText;
		if (MessageText)
			MessageText.text = shareText;
	}

	/// <summary>Share button.</summary>
	public void Share()
	{
		WebShare.I.Share(message);
		Close();
	}

	/// <summary>Close button.</summary>
	public void Close()
	{
		Destroy(gameObject);
	}
}
