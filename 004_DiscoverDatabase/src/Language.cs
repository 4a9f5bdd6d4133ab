namespace DatabaseService
{
    /// <summary>
    /// Text entry keyed by Key and Code, one row per language.
    /// </summary>
    public class Language
    {
        public string Key { get; set; }

        public string Value { get; set; }

        public string Description { get; set; }

        public string Code { get; set; }
    }
}
