/*
 * Keeps a DiscoverConfiguration's in-memory Settings list in step with the Settings table of an
 * Entity Framework context, opening a new EfDbContext for each call. LoadFromDB fills the table
 * with missing defaults and then adopts the table's rows, while SaveChangesToDB makes the table
 * match the list by Name. JSON import and export run through these two methods. Every method logs
 * exceptions instead of throwing, so a caller sees no error and may be left with a partly changed
 * list or table.
 */
using DatabaseService;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Discover.Configuration
{
	public static class DiscoverConfigurationExtention
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		public static DiscoverConfiguration LoadFromDB(this DiscoverConfiguration config)
		{
			try
			{
				using (var dbContext = new EfDbContext())
				{
					var settings = dbContext.Settings.Select(x => x).ToList();

					foreach (var setting in config.Settings)
					{
						// Matching is an exact, case-sensitive Name comparison on the in-memory
						// copy. A default whose Name already exists keeps the stored row and its
						// value.
						if (settings.Where(x => x.Name == setting.Name).FirstOrDefault() == null)
						{
							dbContext.Settings.Add(setting);
							settings.Add(setting);
						}
					}

					dbContext.SaveChanges();

					// From here the list holds the stored rows followed by any newly inserted
					// defaults, and the constructor's objects that were already stored are
					// dropped. If anything above throws, the list stays as it was.
					config.Settings = settings;
				}
			}
			catch (Exception ex)
			{
				logger.Error(ex, "An exception was thrown while attempting to load a configuration from the database");
			}
			return config;
		}

		public static void SaveChangesToDB(this DiscoverConfiguration config)
		{
			try
			{
				using (var dbContext = new EfDbContext())
				{
					// List of settings in the database that are not in the config
					var deleteSettings = dbContext.Settings.Select(x => x).ToList().Where(x => !config.Settings.Select(y => y.Name).ToList().Contains(x.Name)).ToList();

					// Remove settings no longer in the config
					dbContext.Settings.RemoveRange(deleteSettings);

					// Comparing the submitted list to the database to handle updates
					foreach (var item in config.Settings)
					{
						// Each name is queried separately, so an item added in an earlier pass is
						// found here.
						var setting = dbContext.Settings.Where(x => x.Name == item.Name).FirstOrDefault();

						if (setting == null)
						{
							setting = new Setting() { Name = item.Name };
							dbContext.Settings.Add(setting);
						}

						if (setting.Value != item.Value)
						{
							setting.Value = item.Value;
						}

						if (setting.Label != item.Label)
						{
							setting.Label = item.Label;
						}

						if (setting.Description != item.Description)
						{
							setting.Description = item.Description;
						}

						if (setting.Choices != item.Choices)
						{
							setting.Choices = item.Choices;
						}

						if (setting.LocalOnly != item.LocalOnly)
						{
							setting.LocalOnly = item.LocalOnly;
						}

						if (setting.LastModified != item.LastModified)
						{
							setting.LastModified = item.LastModified;
						}

						if (setting.LastModifiedBy != item.LastModifiedBy)
						{
							setting.LastModifiedBy = item.LastModifiedBy;
						}

						// Saving inside the loop commits item by item, so a failure midway leaves
						// earlier items and the pending deletions stored.
						dbContext.SaveChanges();
					}
				}
			}
			catch (Exception ex)
			{
				logger.Error(ex, "An exception was thrown while attempting to save the configuration to the database");
			}
		}

		public static DiscoverConfiguration LoadFromJSON(this DiscoverConfiguration config, string jsonConfig)
		{
			try
			{
				if (!String.IsNullOrEmpty(jsonConfig))
				{
					var settings = JsonConvert.DeserializeObject<List<Setting>>(jsonConfig);

					// A null or empty array leaves the configuration and database untouched.
					if (settings != null && settings.Any())
					{
						config.Settings.Clear();
						// Clear empties the old list object itself, which any other holder of that
						// list will also see.
						config.Settings = settings;
						SaveChangesToDB(config);
					}
				}
			}
			catch (Exception ex)
			{
				logger.Error(ex, "An exception was thrown while attempting to load a configuration from JSON");
			}
			return config;
		}

		public static string ExportToJSON(this DiscoverConfiguration config)
		{
			string jsonConfig = string.Empty;
			try
			{
				// Reloading first makes the output reflect the stored rows, not unsaved edits held
				// in memory.
				config.LoadFromDB();

				jsonConfig = JsonConvert.SerializeObject(config.Settings);
			}
			catch (Exception ex)
			{
				logger.Error(ex, "An exception was thrown while attempting to convert configuration to JSON");
			}
			return jsonConfig;
		}

		public static void UpdateOrAddSetting(this DiscoverConfiguration config, Setting updatedSetting, string updatedBy = "Discover")
		{
			try
			{
				using (var dbContext = new EfDbContext())
				{
					var setting = dbContext.Settings.Where(x => x.Name == updatedSetting.Name).FirstOrDefault();
					if (setting == null)
					{
						// On insert, the caller's own object is stored and stamped, including its
						// Choices and LocalOnly. An update copies only Description, Label and
						// Value.
						setting = updatedSetting;
						dbContext.Settings.Add(setting);
					}
					else
					{
						setting.Description = updatedSetting.Description;
						setting.Label = updatedSetting.Label;
						setting.Value = updatedSetting.Value;
					}

					setting.LastModified = DateTime.Now;
					setting.LastModifiedBy = updatedBy;

					dbContext.SaveChanges();

					config.LoadFromDB();
				}
			}
			catch (Exception ex)
			{
				logger.Error(ex, "An exception was thrown while attempting to update the setting " + updatedSetting.Name);
			}
		}

		public static Setting GetSetting(this DiscoverConfiguration config, string name)
		{
			Setting setting = null;
			try
			{
				setting = config.Settings.Where(x => x.Name == name).FirstOrDefault();
			}
			catch (Exception ex)
			{
				logger.Error(ex, "An exception was thrown while attempting to return the setting for " + name);
			}

			// An unknown name yields an empty Setting, never null, so callers must check its
			// fields to detect absence.
			return setting ?? new Setting();
		}

		public static List<Setting> GetSettingGroup(this DiscoverConfiguration config, string prefix)
		{
			List<Setting> settingGroup = new List<Setting>();
			try
			{
				config.LoadFromDB();
				// Appending "." keeps "TempMonitor.1" from matching "TempMonitor.10.Max".
				settingGroup = config.Settings.Where(x => x.Name.StartsWith(prefix + ".")).ToList();
			}
			catch (Exception ex)
			{
				logger.Error(ex, "An exception was thrown while attempting to return a list of settings for " + prefix);
			}

			return settingGroup;
		}

		public static void DeleteSetting(this DiscoverConfiguration config, Setting deleteSetting)
		{
			try
			{
				config.LoadFromDB();
				// If no setting matches, Remove receives null and changes nothing. Otherwise
				// SaveChangesToDB deletes the row because its Name is no longer in the list.
				config.Settings.Remove(config.Settings.Where(x => x.Name == deleteSetting.Name).FirstOrDefault());
				config.SaveChangesToDB();
			}
			catch (Exception ex)
			{
				logger.Error(ex, "An exception was thrown while attempting to delete the setting " + deleteSetting.Name);
			}
		}
	}
}
