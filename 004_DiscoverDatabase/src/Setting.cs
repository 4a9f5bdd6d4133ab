/*
 * Setting entity keyed by Name, which callers must assign; the constructor stamps default values.
 */
using System;

namespace DatabaseService
{
    public class Setting
    {
        public Setting()
        {
            // This is set when the object is built; nothing here changes it on later edits or
            // saves.
            LastModified = DateTime.UtcNow;
            LastModifiedBy = "Discover";
            LocalOnly = false;
        }

        public string Name { get; set; }

        public string Value { get; set; }

        public string Label { get; set; }

        public string Description { get; set; }

        public string Choices { get; set; }

        public bool LocalOnly { get; set; }

        public DateTime LastModified { get; set; }

        public string LastModifiedBy { get; set; }
    }
}
