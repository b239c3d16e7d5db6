using System;
using UnityEngine;

// Interfaces that BaseData reads when saving and loading (see BaseData).

/// <summary>PlayerPrefs key under which the checksum of the saved file is kept.</summary>
public interface IChecksum
{
	string GetPrefID();
}

/// <summary>Folder under persistentDataPath that the save goes to.</summary>
public interface IDataFolder
{
	string GetFolder();
}

public interface IVersioning
{
	string GetVersion();
}

/// <summary>Data shipped in Resources, used when there is no accepted save.</summary>
public interface ILocalData
{
	string GetLocalPath();
	string GetLocalJSON();
}

/// <summary>Reads its JSON itself instead of a plain overwrite.</summary>
public interface ICustomResLoad
{
	void LoadJSONFrom(string json);
}

public interface ISaveTimeStamp
{
	void SetSaveTimeStamp();
	long GetSaveTimeStamp();
}

public interface IUploadable
{
	string GetUploadID();
}

/// <summary>JSON entries that name their own subclass.</summary>
public interface IJSONSubClass
{
	Type ObjectTypeToType();
}

// Interfaces of the things shown in the garage and the unlock lists.

/// <summary>Marks the general upgrades (fuel) that the GENERAL garage preview shows.</summary>
public interface ICustom
{
}

public interface IName
{
	string GetName();
}

public interface IThumb
{
	Sprite GetThumb();
}

public interface IFlavorText
{
	string GetFlavorText();
}

public interface ISpecialCondition
{
	bool SpecialCondition();
}

public interface IButtonInfo
{
	string GetObjectID();
	bool IsUnlocked();
	bool GetComingSoon();
	bool IsNextUnlock();
	int RequiredTrophiesToUnlock();
	PlayerData.Upgradable GetUpgradable();
	Sprite GetUnlockedSprite();
	Sprite GetLockedSprite();
}

public interface INextUnlock : IComparable<INextUnlock>
{
	string GetObjectID();
	int RequiredTrophiesToUnlock();
	Sprite NextUnlockSprite();
}

/// <summary>A quest the player works on: QuestMessages advances it, MissionRewardHelper pays it out.</summary>
[Serializable]
public class OpenQuest
{
	public string QuestID;
	/// <summary>Name of the QuestMessages call that advances it, e.g. "CompletedLevel".</summary>
	public string Message;
	/// <summary>Argument that call must carry (level, trick id, colour index, position); empty for any.</summary>
	public string Param;
	public int Target;
	public int Progress;
	public MissionRewardUI.Reward Reward;
	public int Amount;
}

public enum CURRENCY_TYPE
{
	COINS,
	GEARS
}

public enum POPUP_TYPE
{
	BUY,
	UPGRADE,
	RUSH
}

public enum RewardType
{
	COIN,
	GEAR,
	FUEL,
	FUELTANK,
	POTATO,
	HEATING,
	PIANO
}
