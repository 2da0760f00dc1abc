using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The game's texts by key. Each language has a table in Resources/Languages/CODE, one KEY=text
/// per line, with ' " &amp; &lt; &gt; written as XML entities (&amp;apos; ...). The language at
/// start follows LocalizationSettings: the system language when it has a table and
/// useSystemLanguagePerDefault is set, otherwise defaultLangCode.
/// </summary>
public static class Language
{
	static Dictionary<LanguageCode, Dictionary<string, string>> gTables;
	static LanguageCode gCurrent;

	static void Init()
	{
		if (gTables != null)
			return;
		gTables = new Dictionary<LanguageCode, Dictionary<string, string>>();
		foreach (LanguageCode code in Enum.GetValues(typeof(LanguageCode)))
		{
			TextAsset asset = Resources.Load<TextAsset>("Languages/" + code);
			if (asset != null)
				gTables[code] = Parse(asset.text);
		}

		LocalizationSettings settings = ScriptableObject.CreateInstance<LocalizationSettings>();
		string langCode = settings.defaultLangCode;
		LanguageCode system;
		if (settings.useSystemLanguagePerDefault
			&& Enum.TryParse(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToUpper(), out system)
			&& gTables.ContainsKey(system))
		{
			langCode = system.ToString();
		}
		gCurrent = LocalizationSettings.GetLanguageEnum(langCode);
	}

	static Dictionary<string, string> Parse(string text)
	{
		var table = new Dictionary<string, string>();
		foreach (string line in text.Split('\n'))
		{
			int eq = line.IndexOf('=');
			if (eq > 0)
				table[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).TrimEnd('\r').UnescapeXML();
		}
		return table;
	}

	/// <summary>
	/// The current language's text for the key; a key the table lacks comes back as the key
	/// itself, so the label still shows something.
	/// </summary>
	public static string Get(string key)
	{
		Init();
		Dictionary<string, string> table;
		string text;
		if (key != null && gTables.TryGetValue(gCurrent, out table) && table.TryGetValue(key, out text))
			return text;
		return key ?? "";
	}

	/// <summary>
	/// The codes (LanguageCode names) of the languages that have a table.
	/// </summary>
	public static string[] GetLanguages()
	{
		Init();
		var codes = new List<string>();
		foreach (LanguageCode code in gTables.Keys)
			codes.Add(code.ToString());
		return codes.ToArray();
	}

	public static LanguageCode CurrentLanguage()
	{
		Init();
		return gCurrent;
	}

	/// <summary>
	/// Makes the language current if it has a table; otherwise the current one stays.
	/// </summary>
	public static void SwitchLanguage(LanguageCode code)
	{
		Init();
		if (gTables.ContainsKey(code))
			gCurrent = code;
	}
}
