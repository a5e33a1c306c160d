using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The game's strings in every language of the strings file (Resources/strings.txt: a header
/// line "key, languages...", then one line a key, tab-separated). mcLanguage is the player's own
/// language, from the system's; the game starts in it when the file has it, else in English.
/// Listeners are told "OnLanguageChanged" when the language changes.
/// </summary>
public class Localizations : MonoBehaviour
{
	protected static Localizations instance;

	public List<GameObject> listeners = new List<GameObject>();
	public string currentLanguage = "en";
	public string mcLanguage = "en";

	protected Dictionary<string, Dictionary<string, string>> strings;

	public static Localizations Instance { get { return Persistent.Instance(ref instance); } }

	public void initialize()
	{
		if (strings != null)
			return;
		strings = new Dictionary<string, Dictionary<string, string>>();
		TextAsset file = (TextAsset)Resources.Load("strings");
		string[] lines = file.text.Replace("\r", "").Split('\n');
		string[] languages = lines[0].Split('\t');
		for (int l = 1; l < languages.Length; l++)
			strings[languages[l]] = new Dictionary<string, string>();
		for (int i = 1; i < lines.Length; i++)
		{
			string[] cells = lines[i].Split('\t');
			for (int l = 1; l < cells.Length && l < languages.Length; l++)
				strings[languages[l]][cells[0]] = cells[l];
		}

		mcLanguage = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
		currentLanguage = CheckValidLanguage(mcLanguage);
	}

	/// <summary>
	/// The language itself when the strings file has it, otherwise "en".
	/// </summary>
	public string CheckValidLanguage(string language)
	{
		return strings.ContainsKey(language) ? language : "en";
	}

	public void changeLanguage(string language)
	{
		currentLanguage = CheckValidLanguage(language);
		foreach (GameObject listener in listeners)
		{
			if (listener != null)
				listener.SendMessage("OnLanguageChanged", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Replaces each {key} in the text with its string in the current language (English when the
	/// language lacks it); unknown keys stay as they are.
	/// </summary>
	public string Translate(string text)
	{
		int open = text.IndexOf('{');
		while (open >= 0)
		{
			int close = text.IndexOf('}', open);
			if (close < 0)
				break;
			string value;
			string key = text.Substring(open + 1, close - open - 1);
			if (strings[currentLanguage].TryGetValue(key, out value) || strings["en"].TryGetValue(key, out value))
			{
				text = text.Substring(0, open) + value + text.Substring(close + 1);
				close = open + value.Length - 1;
			}
			open = text.IndexOf('{', close + 1);
		}
		return text;
	}
}
