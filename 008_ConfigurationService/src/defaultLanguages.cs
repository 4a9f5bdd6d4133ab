namespace ConfigurationService
{
    // Enum to hold the languages that a user can select as their default language for the website.
    public enum defaultLanguages { English, French, Spanish }
}
