/*
 * Starts LanguageService and checks an English lookup, then checks that ChangeLanguage selects
 * French and that GetValueToUpper returns French text.
 */
using Xunit;

public class LanguageTests
{
    [Fact]
    public void LooksUpTextAndSwitchesToFrench()
    {
        var languageService = new LanguageService.LanguageService();
        languageService.Start();
        Assert.Equal("CANCEL", languageService.GetValue("CANCEL"));
        languageService.ChangeLanguage();
        Assert.Equal(LanguageService.Iso639languages.fr, languageService.SelectedLanguage);
        Assert.Equal("ANNULER", languageService.GetValueToUpper("CANCEL"));
    }
}
