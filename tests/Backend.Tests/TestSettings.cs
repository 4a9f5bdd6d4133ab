using System;
using System.Collections.Generic;
using ConfigurationService;
using CreditHandler;

/// <summary>
/// Settings a test changes, put back on Dispose: every test shares the one database.
/// </summary>
sealed class TestSettings : IDisposable
{
    public readonly ConfigurationService.ConfigurationService Settings = new ConfigurationService.ConfigurationService();
    private readonly Dictionary<string, string> saved = new Dictionary<string, string>();

    /// <summary>
    /// Name, value pairs; a null value only marks the setting to be put back.
    /// </summary>
    public void Set(params string[] nameValues)
    {
        for (int i = 0; i < nameValues.Length; i += 2)
        {
            saved.TryAdd(nameValues[i], Settings.GetValue(nameValues[i]));
            if (nameValues[i + 1] != null)
                Settings.SaveToDB(nameValues[i], nameValues[i + 1]);
        }
    }

    public void Dispose()
    {
        foreach (var setting in saved)
            Settings.SaveToDB(setting.Key, setting.Value);
    }

    /// <summary>
    /// The credit handler as App joins it: language and device services, then the service, its
    /// client from the factory, then Start.
    /// </summary>
    public static CreditHandlerService StartCreditHandler(iConfigurationService settings, out DeviceService.DeviceService deviceService, EventHandler<string> clientFailure = null)
    {
        var languageService = new LanguageService.LanguageService();
        languageService.Start();
        deviceService = new DeviceService.DeviceService(settings, languageService);
        deviceService.Start();
        var creditHandler = new CreditHandlerService(deviceService, settings);
        creditHandler.ClientFailure += clientFailure;
        creditHandler.SetCreditHandlerClient(CreditHandlerClient.Factory(deviceService, creditHandler, settings));
        creditHandler.Start();
        return creditHandler;
    }
}
