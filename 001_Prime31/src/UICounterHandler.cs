using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Gives rewards to the player and counts the shown balances up to them. AddNewAmount changes the
/// player's data at once but keeps the old number on screen; StartCounter, usually when the reward
/// particles arrive, counts the number up by the amount and then raises the counter's stop event.
/// StartScaling pulses the counter's icon (from and back to scale 1).
/// </summary>
public class UICounterHandler : MonoBehaviour
{
	public enum Counter
	{
		Coin,
		Gear,
		Fuel
	}

	public static UICounterHandler I;

	/// <summary>
	/// The enabled information display, whose icons are the reward targets; null when none.
	/// </summary>
	public static GameUIInformationDisplay infoDisplay;

	public static event Action OnCoinCounterStop;
	public static event Action OnGearCounterStop;
	public static event Action OnFuelCounterStop;

	[Tooltip("Seconds a count-up takes.")]
	public float CountDuration = 1f;
	[Tooltip("Seconds of one icon pulse, and the scale at its peak.")]
	public float ScaleDuration = 0.3f;
	public float ScaleAmount = 1.3f;

	readonly int[] pending = new int[3];
	readonly int[] shown = new int[3];
	readonly Coroutine[] counting = new Coroutine[3];

	void Awake()
	{
		I = this;
	}

	/// <summary>
	/// Gives amount to the player (saved) and leaves it to be counted up on screen.
	/// </summary>
	public void AddNewAmount(Counter counter, int amount)
	{
		int i = (int)counter;
		if (counting[i] == null)
			shown[i] = balance(counter) - pending[i];
		pending[i] += amount;

		switch (counter)
		{
			case Counter.Coin: Delegator.I.SetCoins(amount, true); break;
			case Counter.Gear: Delegator.I.SetCurrency(amount, true); break;
			case Counter.Fuel: Delegator.I.SetFuel(amount, true); break;
		}
		show(counter, shown[i]);
	}

	/// <summary>
	/// After delay, counts the shown number up by amount of what is still to be counted.
	/// </summary>
	public void StartCounter(Counter counter, int amount, float delay = 0f)
	{
		int i = (int)counter;
		if (counting[i] == null)
			shown[i] = balance(counter) - pending[i];
		pending[i] = Mathf.Max(0, pending[i] - amount);

		if (counting[i] == null)
			counting[i] = StartCoroutine(countUp(counter, delay));
	}

	public void StartScaling(Counter counter, float delay = 0f)
	{
		GameObject icon = target(counter);
		if (icon)
			StartCoroutine(pulse(icon.transform, delay));
	}

	/// <summary>
	/// Drops the counting: every number shows the player's balance now.
	/// </summary>
	public void ResetHandler()
	{
		for (int i = 0; i < pending.Length; i++)
		{
			if (counting[i] != null)
				StopCoroutine(counting[i]);
			pending[i] = 0;
			counting[i] = null;
			shown[i] = balance((Counter)i);
			show((Counter)i, shown[i]);
		}
	}

	IEnumerator countUp(Counter counter, float delay)
	{
		int i = (int)counter;
		if (delay > 0f)
			yield return new WaitForSeconds(delay);

		int from = shown[i];
		float time = 0f;
		while (shown[i] != balance(counter) - pending[i])
		{
			time += Time.deltaTime;
			shown[i] = Mathf.RoundToInt(Mathf.Lerp(from, balance(counter) - pending[i], time / CountDuration));
			show(counter, shown[i]);
			yield return null;
		}

		counting[i] = null;
		Action stop = counter == Counter.Coin ? OnCoinCounterStop : counter == Counter.Gear ? OnGearCounterStop : OnFuelCounterStop;
		if (stop != null)
			stop();
	}

	IEnumerator pulse(Transform icon, float delay)
	{
		if (delay > 0f)
			yield return new WaitForSeconds(delay);

		for (float time = 0f; time < ScaleDuration; time += Time.deltaTime)
		{
			icon.localScale = Vector3.one * Mathf.Lerp(ScaleAmount, 1f, Mathf.Abs(2f * time / ScaleDuration - 1f));
			yield return null;
		}
		icon.localScale = Vector3.one;
	}

	int balance(Counter counter)
	{
		switch (counter)
		{
			case Counter.Coin: return Delegator.I.GetCoins();
			case Counter.Gear: return Delegator.I.GetCurrency();
			default: return Delegator.I.GetFuel();
		}
	}

	void show(Counter counter, int amount)
	{
		switch (counter)
		{
			case Counter.Coin: Delegator.I.UpdateCoinText(amount); break;
			case Counter.Gear: Delegator.I.UpdateCurrencyText(amount); break;
			case Counter.Fuel: Delegator.I.UpdateFuelText(amount); break;
		}
	}

	GameObject target(Counter counter)
	{
		if (!infoDisplay)
			return null;
		switch (counter)
		{
			case Counter.Coin: return infoDisplay.coinTarget;
			case Counter.Gear: return infoDisplay.gearTarget;
			default: return infoDisplay.fuelTarget;
		}
	}
}
