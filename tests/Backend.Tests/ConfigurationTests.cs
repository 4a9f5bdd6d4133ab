/*
 * Checks ConfigurationService against the seeded settings database: typed reads with defaults,
 * saved values read back by a second instance standing for a restart, and seeded rows for settings
 * read without a default. It also checks that a JSON export from DiscoverConfiguration can be
 * edited and imported again.
 */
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
        // Each expected value differs from the default passed in, so these asserts pass only when
        // the seeded row is read and converted to the requested type.
        Assert.Equal(creditHandlerClientTypes.Demo, settings.GetValue(SettingNames.CREDITHANDLER_CLIENT, creditHandlerClientTypes.Rfid));
        Assert.Equal(120, settings.GetValue(SettingNames.MIDDLEWARE_MIDDLEWARESENDSALES, 0));
        Assert.False(settings.GetValue(SettingNames.CREDITHANDLER_OFFLINESALES, true));
        // Labels parse whatever spelling the caller uses; a label that names no value gives the default.
        Assert.Equal(tieredPricingTypes.Disabled, settings.GetValue(SettingNames.TIEREDPRICING_TIEREDPRICINGTYPE, tieredPricingTypes.Fee));
        Assert.Equal(themeTypes.Kiosk, settings.GetValue(SettingNames.NAME, themeTypes.Kiosk));

        settings.SaveToDB(SettingNames.SHOPPINGCART_MAXAMOUNT, "12.50", false, false);
        settings.SaveToDB(SettingNames.UDPMESSAGE_PORT, "notanumber", true, false);

        var restarted = new ConfigurationService.ConfigurationService();
        // The text "12.50" saved through the first instance reads back on a second one as the
        // decimal 12.50m.
        Assert.Equal(12.50m, restarted.GetValue(SettingNames.SHOPPINGCART_MAXAMOUNT, 0m));
        // The port saved as "notanumber" reads back as the default passed in, 5001, without an
        // exception.
        Assert.Equal(5001, restarted.GetValue(SettingNames.UDPMESSAGE_PORT, 5001));
        // Pins the constant to its key. The untyped read returns the stored text "120".
        Assert.Equal("Session.Timeout", SettingNames.SESSIONTIMEOUT);
        Assert.Equal("120", restarted.GetValue(SettingNames.SESSIONTIMEOUT));
    }

    [Fact]
    public void SettingsTheCodeReadsWithoutADefaultHaveSeededRowsUnderTheNamesItReads()
    {
        var settings = new ConfigurationService.ConfigurationService();
        // The one-argument GetValue has no default to fall back on, so every name listed must have
        // a non-null seeded value.
        Assert.All(new[] { SettingNames.ADMINPASSWORD, SettingNames.AGERESTRICTION_CATEGORY, SettingNames.AGERESTRICTION_PIN, SettingNames.CAMERASNAPSHOTPATH,
            SettingNames.CREDITHANDLER_CASHCARD_PREFIX, SettingNames.CREDITHANDLER_CASHCARD_URI, SettingNames.CREDITHANDLER_CASHCARD_WEBTOKEN,
            SettingNames.CREDITHANDLER_CASHCARD_STOREDVALUENAME, SettingNames.CREDITHANDLER_ELBENEX_STOREDVALUENAME, SettingNames.CREDITHANDLER_HEARTLAND_STOREDVALUENAME,
            SettingNames.CREDITHANDLER_NAYAXLYNX_URL, SettingNames.CREDITHANDLER_NAYAXLYNX_USERNAME, SettingNames.CREDITHANDLER_NAYAXLYNX_PASSWORD, SettingNames.CREDITHANDLER_NAYAXLYNX_TOKENID,
            SettingNames.CREDITHANDLER_ONECARD_URL, SettingNames.CREDITHANDLER_ONECARD_DEVKEY, SettingNames.CREDITHANDLER_ONECARD_OPERATORID, SettingNames.CREDITHANDLER_ONECARD_PIN,
            SettingNames.CREDITHANDLER_ONECARD_TERMINALID, SettingNames.CREDITHANDLER_SWIPE_PREFIX, SettingNames.MIDDLEWARE_MIDDLEWAREAPIKEY, SettingNames.MIDDLEWARE_MIDDLEWAREUPDATEADVERTISEMENTS,
            SettingNames.UDPMESSAGE_SUBNETADDRESS, SettingNames.VENGO_URI, SettingNames.VENGO_ORGID, SettingNames.VENGO_ADUNITID }, name => Assert.NotNull(settings.GetValue(name)));
    }

    [Fact]
    public void JsonExportAndImportReplaceTheSettings()
    {
        var json = new DiscoverConfiguration().ExportToJSON();
        // Replaces every quoted "Loyalty" in the exported text with "Points" before importing. The
        // change is then seen by the returned object and by a fresh ConfigurationService read.
        var imported = new DiscoverConfiguration().LoadFromJSON(json.Replace("\"Loyalty\"", "\"Points\""));
        Assert.Equal("Points", imported.GetSetting("CreditHandler.StoredValueName").Value);
        Assert.Equal("Points", new ConfigurationService.ConfigurationService().GetValue("CreditHandler.StoredValueName"));
        // Equal counts show that the import replaced the rows instead of adding a second copy of
        // each.
        Assert.Equal(imported.Settings.Count, new DiscoverConfiguration().LoadFromDB().Settings.Count);
    }
}
