/*
 * Declares the interfaces through which the garage panels read upgradables, and the PREVIEW_TYPE
 * values a preview accepts. Each interface covers one aspect: naming and popup titles, timed
 * buying and upgrading, rushing, bar values, text, integers, sprites or stacks. A panel can
 * therefore depend on just the aspect it shows. Each PREVIEW_TYPE member carries a Preview
 * attribute that holds its accepted type: ICustom for GENERAL and PlayerData.OwnedTrick for
 * CHEAP_TRICK.
 */
using System;
using UnityEngine;

// Interfaces of the upgradables (PlayerData.Upgradable and its nested classes) that the garage panels read.

public interface IGeneralUpgrade
{
	string GetObjectID();
	string GetName();
	string GetDescription();
	string GetPopupBuyTitle();
	string GetPopupUpgradeTitle();
	string GetPopupRushTitle();
	PlayerData.Upgradable GetObject();
}

/// <summary>
/// Several interfaces declare GetObjectID and IsUpgrading with the same signatures, so a class
/// implementing them all satisfies each pair with a single public method.
/// </summary>
public interface ITimedUpgrade
{
	string GetObjectID();
	bool IsUpgrading();
	long GetStartTick();
	long GetDoneTick();
	UpgradeStepBase Initialize();
	int GetInitialPrice();
	CURRENCY_TYPE GetInitialCurrencyType();
	bool BuyUpgradable();
	int GetUpgradeCost();
	CURRENCY_TYPE GetUpgradeCurrencyType();
	bool UpgradeCurrencyCheck();
}

public interface IRushable
{
	string GetObjectID();
	bool IsUpgrading();
	int GetRushCost();
	bool RushCurrencyCheck();
}

public interface IUpgradeBar
{
	float GetBarCurrentValue();
	float GetBarBaseOffset();
	float GetBarMaxValue();
	float GetBarStepValue(int step);
	bool IsAbsolutes();
}

public interface IUpgradeFlavorText
{
	string GetFlavor();
}

public interface IIconText
{
	string GetIconText();
}

public interface IIntValue
{
	int GetCurrentValue();
}

public interface IIntMaxValue
{
	int GetMaxValue();
}

public interface IIntStepValue
{
	int GetStepValue(int i);
	string GetStepFormatting(int i);
}

public interface ISprite
{
	Sprite GetUnlockedSprite();
}

/// <summary>Bought again and again up to a maximum amount (tricks).</summary>
public interface IStack
{
	int GetAmount();
	int GetMaxAmount();
	int GetUnitPrice();
	CURRENCY_TYPE GetStackCurrencyType();
}

/// <summary>Which upgradables a GarageCustomInfo preview accepts.</summary>
public enum PREVIEW_TYPE
{
	[Preview(typeof(ICustom))]
	GENERAL,
	[Preview(typeof(PlayerData.OwnedTrick))]
	CHEAP_TRICK
}

/// <summary>
/// Holds one type per enum member; Type is set only by the constructor, since its setter is
/// private.
/// </summary>
public class Preview : Attribute
{
	public Type Type { get; private set; }

	public Preview(Type type)
	{
		Type = type;
	}
}
