namespace Discover.Database
{
    /// <summary>
    /// Text entry keyed by Key, which must be unique.
    /// </summary>
    public class Language
    {
        public string Key { get; set; }

        public string Value { get; set; }

        public string Description { get; set; }

        public string Code { get; set; }
    }
}
