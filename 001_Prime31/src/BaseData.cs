using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Data that is kept as JSON in Application.persistentDataPath/[GetFolder()/]ID.json (the type name when ID is empty).
/// IChecksum: a hash of the saved text is kept in PlayerPrefs under GetPrefID(); a file whose hash differs is refused.
/// IVersioning: a file saved by an older version than the current data is refused, so newer shipped data wins.
/// ILocalData: without an accepted file the data is read from Resources. ICustomResLoad reads the JSON itself.
/// ISaveTimeStamp is stamped on every save; IUploadable is also sent to the server when the save asks for it.
/// </summary>
[Serializable]
public class BaseData
{
	public string ID;

	public string GetSavePath()
	{
		string folder = this is IDataFolder ? ((IDataFolder)this).GetFolder() : string.Empty;
		string file = (string.IsNullOrEmpty(ID) ? GetType().Name : ID) + ".json";
		return Path.Combine(Path.Combine(Application.persistentDataPath, folder), file);
	}

	public void Save(bool upload)
	{
		if (this is ISaveTimeStamp)
			((ISaveTimeStamp)this).SetSaveTimeStamp();
		string json = JsonUtility.ToJson(this);
		write(json);
		if (upload && this is IUploadable && Connection.I != null)
			Connection.I.UploadData(((IUploadable)this).GetUploadID(), json);
	}

	/// <summary>
	/// Overwrites this object from its save (or its local data). False leaves the object as it was.
	/// </summary>
	public bool Load()
	{
		string path = GetSavePath();
		string json = File.Exists(path) ? File.ReadAllText(path) : null;
		if (json != null && !accepts(json))
			json = null;
		if (json == null && this is ILocalData)
			json = ((ILocalData)this).GetLocalJSON();
		if (string.IsNullOrEmpty(json))
			return false;

		if (this is ICustomResLoad)
			((ICustomResLoad)this).LoadJSONFrom(json);
		else
			JsonUtility.FromJsonOverwrite(json, this);
		return true;
	}

	/// <summary>
	/// Stores the given JSON (from the server) as this object's save, then loads. An empty string only loads.
	/// </summary>
	public void SaveAndLoad(string json)
	{
		if (!string.IsNullOrEmpty(json))
			write(json);
		Load();
	}

	void write(string json)
	{
		string path = GetSavePath();
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, json);
		if (this is IChecksum)
		{
			PlayerPrefs.SetString(((IChecksum)this).GetPrefID(), checksum(json));
			PlayerPrefs.Save();
		}
	}

	bool accepts(string json)
	{
		if (this is IChecksum && PlayerPrefs.GetString(((IChecksum)this).GetPrefID(), string.Empty) != checksum(json))
		{
			Debug.LogWarning("Checksum mismatch, save refused: " + GetSavePath());
			return false;
		}
		if (this is IVersioning)
		{
			var saved = JsonUtility.FromJson(json, GetType()) as IVersioning;
			if (saved == null || isOlder(saved.GetVersion(), ((IVersioning)this).GetVersion()))
			{
				Debug.LogWarning("Old data version, save refused: " + GetSavePath());
				return false;
			}
		}
		return true;
	}

	static bool isOlder(string saved, string current)
	{
		Version s, c;
		if (Version.TryParse(saved, out s) && Version.TryParse(current, out c))
			return s < c;
		return saved != current;
	}

	static string checksum(string json)
	{
		using (SHA256 sha = SHA256.Create())
			return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(json)));
	}
}
