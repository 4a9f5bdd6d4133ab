using System;
using System.ComponentModel;
using System.Globalization;
using Discover.Configuration;
using DatabaseService;
using NLog;

namespace ConfigurationService
{
    /// <summary>
    /// Settings over DiscoverConfiguration: the first load seeds the defaults into the Settings
    /// table, and values are read from the loaded rows. Enums are stored as their label.
    /// </summary>
    public class ConfigurationService : iConfigurationService
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly DiscoverConfiguration configuration;

        public ConfigurationService()
        {
            configuration = new DiscoverConfiguration().LoadFromDB();
        }

        /// <summary>
        /// Null for a name that has no row.
        /// </summary>
        public string GetValue(string name)
        {
            return configuration.GetSetting(name).Value;
        }

        public T GetValue<T>(string name)
        {
            return GetValue(name, default(T));
        }

        /// <summary>
        /// A missing, empty or unparsable value gives the default.
        /// </summary>
        public T GetValue<T>(string name, T defaultValue)
        {
            string value = GetValue(name);
            if (string.IsNullOrWhiteSpace(value))
            {
                return defaultValue;
            }

            try
            {
                if (typeof(T).IsEnum)
                {
                    return Enum.TryParse(typeof(T), value.Trim(), true, out object label) ? (T)label : defaultValue;
                }

                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(null, CultureInfo.InvariantCulture, value.Trim());
            }
            catch (Exception ex)
            {
                logger.Warn(ex, "Setting " + name + " holds '" + value + "', which is not a " + typeof(T).Name);
                return defaultValue;
            }
        }

        /// <summary>
        /// A new row takes localOnly; an existing row keeps its other fields and changes its value.
        /// </summary>
        public void SaveToDB(string name, string value, bool localOnly = false, bool silent = false)
        {
            Setting stored = configuration.GetSetting(name);
            configuration.UpdateOrAddSetting(new Setting
            {
                Name = name,
                Value = value,
                Label = stored.Label,
                Description = stored.Description,
                LocalOnly = stored.Name == null ? localOnly : stored.LocalOnly
            });
        }
    }
}
