namespace ConfigurationService
{
    /// <summary>
    /// Typed access to the kiosk's settings, the rows of the Settings table.
    /// </summary>
    public interface iConfigurationService
    {
        string GetValue(string name);
        T GetValue<T>(string name);
        T GetValue<T>(string name, T defaultValue);
        void SaveToDB(string name, string value, bool localOnly = false, bool silent = false);
    }
}
