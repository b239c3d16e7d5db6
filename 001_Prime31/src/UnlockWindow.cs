using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

/// <summary>
/// Unlock popup that waits for the player: subclasses fill it from the unlocked thing in Setup,
/// and Clicked closes it so UnlockManager shows the next one.
/// </summary>
public abstract class UnlockWindow : UnlockBase {

	[Header("Unlock Window")]
	public Image UnlockImage;

	[SoundGroup]
	public string OnLaunchSound;

	/// <summary>
	/// Nothing shared to fill: each subclass reads its own data and calls this first.
	/// </summary>
	protected override void Setup(object obj) {
	}

	public override void AfterLaunch() {
		gameObject.SetActive(true);
		IsActive = true;
		transform.SetAsLastSibling();
		MasterAudio.PlaySound(OnLaunchSound);
	}

	public virtual void Clicked() {
		if (IsActive)
			Stop();
	}
}
