using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts by translation ID, from the table in Resources (Translations.json). Languages
/// count from 1 in the table's order; the choice is kept in PlayerPrefs. An ID without a text is
/// shown as itself, so IDs such as "ID_TIME_SS{0}" still format into something readable.
/// </summary>
public class Translation : MonoBehaviour
{
	public static Translation I;

	public static event Action LanguageWasChanged;

	[Serializable]
	class Entry
	{
		public string Key;
		public string[] Texts;
	}

	[Serializable]
	class Table
	{
		public string[] Languages;
		public Entry[] Entries;
	}

	const string LanguagePref = "Language";

	public string TableResource = "Translations";

	readonly Dictionary<string, string[]> texts = new Dictionary<string, string[]>();
	int languageCount = 1;

	public int CurrentLanguage { get; private set; }

	void Awake()
	{
		I = this;

		TextAsset asset = Resources.Load<TextAsset>(TableResource);
		Table table = asset != null ? JsonUtility.FromJson<Table>(asset.text) : null;
		if (table != null && table.Entries != null)
		{
			languageCount = Mathf.Max(1, table.Languages != null ? table.Languages.Length : 1);
			foreach (Entry entry in table.Entries)
			{
				texts[entry.Key] = entry.Texts;
			}
		}
		else
		{
			Debug.LogError("No translation table in Resources/" + TableResource);
		}

		CurrentLanguage = Mathf.Clamp(PlayerPrefs.GetInt(LanguagePref, 1), 1, languageCount);
	}

	/// <summary>
	/// The text in the current language, or the ID itself before the table is loaded.
	/// </summary>
	public static string Translate(string id)
	{
		return I != null ? I.GetTranslation(id) : id ?? string.Empty;
	}

	/// <summary>
	/// A text missing in the current language falls back to the first language, then to the ID.
	/// </summary>
	public string GetTranslation(string id)
	{
		string[] translations;
		if (string.IsNullOrEmpty(id) || !texts.TryGetValue(id, out translations) || translations == null)
			return id ?? string.Empty;

		if (translations.Length >= CurrentLanguage && !string.IsNullOrEmpty(translations[CurrentLanguage - 1]))
			return translations[CurrentLanguage - 1];

		return translations.Length > 0 && !string.IsNullOrEmpty(translations[0]) ? translations[0] : id;
	}

	/// <summary>
	/// Switches to language (1 = the table's first) and tells the open texts to translate again.
	/// </summary>
	public void SetLanguage(int language)
	{
		language = Mathf.Clamp(language, 1, languageCount);
		if (language == CurrentLanguage)
			return;

		CurrentLanguage = language;
		PlayerPrefs.SetInt(LanguagePref, language);

		if (LanguageWasChanged != null)
			LanguageWasChanged();
	}
}
