using System.Linq;
using ConfigurationService;
using Discover.Configuration;
using Xunit;

public class ConfigurationTests
{
    [Fact]
    public void SeededSettingsReadTypedAndSavedValuesSurviveRestart()
    {
        var settings = new ConfigurationService.ConfigurationService();
        Assert.Equal(creditHandlerClientTypes.Demo, settings.GetValue(SettingNames.CREDITHANDLER_CLIENT, creditHandlerClientTypes.Rfid));
        Assert.Equal(120, settings.GetValue(SettingNames.MIDDLEWARE_MIDDLEWARESENDSALES, 0));
        Assert.False(settings.GetValue(SettingNames.CREDITHANDLER_OFFLINESALES, true));
        // Labels parse whatever spelling the caller uses; a label that names no value gives the default.
        Assert.Equal(tieredPricingTypes.Disabled, settings.GetValue(SettingNames.TIEREDPRICING_TIEREDPRICINGTYPE, tieredPricingTypes.Fee));
        Assert.Equal(themeTypes.Kiosk, settings.GetValue(SettingNames.NAME, themeTypes.Kiosk));

        settings.SaveToDB(SettingNames.SHOPPINGCART_MAXAMOUNT, "12.50", false, false);
        settings.SaveToDB(SettingNames.UDPMESSAGE_PORT, "notanumber", true, false);

        var restarted = new ConfigurationService.ConfigurationService();
        Assert.Equal(12.50m, restarted.GetValue(SettingNames.SHOPPINGCART_MAXAMOUNT, 0m));
        Assert.Equal(5001, restarted.GetValue(SettingNames.UDPMESSAGE_PORT, 5001));
        Assert.Equal("Session.Timeout", SettingNames.SESSIONTIMEOUT);
        Assert.Equal("120", restarted.GetValue(SettingNames.SESSIONTIMEOUT));
    }

    [Fact]
    public void JsonExportAndImportReplaceTheSettings()
    {
        var json = new DiscoverConfiguration().ExportToJSON();
        var imported = new DiscoverConfiguration().LoadFromJSON(json.Replace("\"Loyalty\"", "\"Points\""));
        Assert.Equal("Points", imported.GetSetting("CreditHandler.StoredValueName").Value);
        Assert.Equal("Points", new ConfigurationService.ConfigurationService().GetValue("CreditHandler.StoredValueName"));
        Assert.Equal(imported.Settings.Count, new DiscoverConfiguration().LoadFromDB().Settings.Count);
    }
}
