using UnityEngine;

[System.Serializable]
public class LocalizationSettings : ScriptableObject
{
	public string[] sheetTitles;

	public bool useSystemLanguagePerDefault = true;
	public string defaultLangCode = "EN";

    /// <summary>
    /// Converts the string format of a language to the enum code.
    /// </summary>
    /// <returns>The language enum. If the language code can't be found in the LanguageCode enum, LanguageCode.EN will be returned. </returns>
    /// <param name="langCode">A valid language code.</param>
	public static LanguageCode GetLanguageEnum(string langCode)
	{
		langCode = langCode.ToUpper();
		foreach(LanguageCode item in System.Enum.GetValues(typeof(LanguageCode)))
		{
			// item + "" gives the member's name, and the comparison is case-sensitive, hence the
			// ToUpper above.
			if (item+"" == langCode)
				return item;
		}
		Debug.LogError("ERORR: There is no language: ["+langCode+"]");
		return LanguageCode.EN;
	}
}
