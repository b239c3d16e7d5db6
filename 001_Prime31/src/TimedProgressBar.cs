using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows how far a timed upgrade has run and the time left, refreshed while it runs. BarRoot is
/// shown only while the target is upgrading; it must be a child, so the refresh keeps running.
/// </summary>
public class TimedProgressBar : MonoBehaviour {

	public GameObject BarRoot;
	public Image Fill;
	public Text TimeLeft;

	ITimedUpgrade target;
	Delegator.Action onRefresh;

	/// <summary>
	/// onRefresh runs after every refresh, e.g. to hide an ad button once little time is left.
	/// </summary>
	public void SetupBar(ITimedUpgrade upgrade, Delegator.Action onRefresh = null) {
		target = upgrade;
		this.onRefresh = onRefresh;
		refresh();
		if (gameObject.activeInHierarchy) {
			StopAllCoroutines();
			StartCoroutine(keepRefreshing());
		}
	}

	void OnEnable() {
		if (target != null)
			StartCoroutine(keepRefreshing());
	}

	IEnumerator keepRefreshing() {
		while (target != null && target.IsUpgrading()) {
			refresh();
			yield return new WaitForSecondsRealtime(0.2f);
		}
		refresh();
	}

	void refresh() {
		bool running = target != null && target.IsUpgrading();
		if (BarRoot)
			BarRoot.SetActive(running);
		if (running) {
			long total = target.GetDoneTick() - target.GetStartTick();
			long left = Math.Max(target.GetDoneTick() - DataMaster.UtcNow.Ticks, 0);
			if (Fill)
				Fill.fillAmount = total > 0 ? 1f - (float)left / total : 1f;
			if (TimeLeft)
				TimeLeft.text = DataMaster.I.TimeSpanToText(new TimeSpan(left), true);
		}
		if (onRefresh != null)
			onRefresh();
	}
}
