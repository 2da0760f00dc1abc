using System;
using Xunit;

public class LanguageTests
{
	[Fact]
	public void TablesLoadAndListTheirCodes()
	{
		string[] langs = Language.GetLanguages();
		Assert.Contains("EN", langs);
		Assert.Contains("DE", langs);
		// LanguageManager parses each listed code back into a LanguageCode.
		foreach (string code in langs)
			Enum.Parse(typeof(LanguageCode), code);
	}

	[Fact]
	public void SwitchingChangesTheTextAndUnknownLanguagesAreIgnored()
	{
		LanguageCode start = Language.CurrentLanguage();
		Language.SwitchLanguage(LanguageCode.EN);
		Assert.Equal("Back", Language.Get("BACK"));
		Language.SwitchLanguage(LanguageCode.DE);
		Assert.Equal(LanguageCode.DE, Language.CurrentLanguage());
		Assert.Equal("Zurück", Language.Get("BACK"));
		Language.SwitchLanguage(LanguageCode.ZU);
		Assert.Equal(LanguageCode.DE, Language.CurrentLanguage());
		Language.SwitchLanguage(start);
	}

	[Fact]
	public void MissingKeyShowsTheKey()
	{
		Assert.Equal("NO_SUCH_KEY", Language.Get("NO_SUCH_KEY"));
		Assert.Equal("", Language.Get(null));
	}
}
