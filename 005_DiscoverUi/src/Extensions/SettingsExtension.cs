/*
 * Reads and writes rows of the Settings table, opening a new EfDbContext per call and logging any
 * exception instead of rethrowing it. Lookups return null both when nothing is found and when the
 * query fails, so callers cannot tell the two apart. SaveSettings upserts a list by name and saves
 * after each item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseService;

namespace Discover.Ui.Extensions {
    public static class SettingsExtension {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        #region Setting Extensions

        /// <summary>
        /// Lowers both sides, so "Theme" finds a row named "THEME". If several rows match that way,
        /// the first one returned wins.
        /// </summary>
        public static Setting GetSetting(string settingName) {
            Setting setting = null;

            try {
                using (EfDbContext db = new EfDbContext()) {
                    setting = db.Settings
                        .Where(s => s.Name.ToLower() == settingName.ToLower())
                        .FirstOrDefault();
                }
            } catch (Exception ex) {
                logger.Error(ex, "An unhandled exception has occurred");
            }

            return setting;
        }

        /// <summary>
        /// Null when the setting is missing, the lookup failed, or its Value is null.
        /// </summary>
        public static string GetSettingValue(string settingName) {
            return GetSetting(settingName)?.Value;
        }

        public static List<Setting> GetAllSettings() {
            // Stays null if the query throws; an empty table gives an empty list.
            List<Setting> seetings = null;

            try {
                using (EfDbContext db = new EfDbContext()) {
                    seetings = db.Settings.Select(s => s).ToList();
                }
            } catch (Exception ex) {
                logger.Error(ex, "An unhandled exception has occurred");
            }

            return seetings;
        }

        public static bool SaveSettings(this List<Setting> settings) {
            bool change_saved = false;
            try {
                // An empty list returns false without opening a context. A null list throws inside
                // the try and also returns false.
                if (settings.Any()) {
                    using (EfDbContext db = new EfDbContext()) {
                        foreach (var setting in settings) {
                            // Uses plain Name equality, not the lowered comparison that GetSetting
                            // uses.
                            var existingSetting = db.Settings.Where(s => s.Name == setting.Name).FirstOrDefault();
                            if (existingSetting == null) {
                                // The caller's own object is stamped and added, so this context
                                // starts tracking it.
                                setting.LastModified = DateTime.UtcNow;
                                db.Settings.Add(setting);
                            } else {
                                if (existingSetting.Value != setting.Value) {
                                    existingSetting.Value = setting.Value;
                                }
                                if (existingSetting.Label != setting.Label) {
                                    existingSetting.Label = setting.Label;
                                }
                                if (existingSetting.Description != setting.Description) {
                                    existingSetting.Description = setting.Description;
                                }
                                if (existingSetting.LastModifiedBy != setting.LastModifiedBy) {
                                    existingSetting.LastModifiedBy = setting.LastModifiedBy;
                                }
                                // Stamped even when no field changed.
                                existingSetting.LastModified = DateTime.UtcNow;
                            }
                            // Because each item is saved on its own, a later entry with the same
                            // Name finds the row an earlier one just inserted and updates it. It
                            // also means items before a failing one stay saved, and change_saved
                            // may already be true when the exception is caught.
                            db.SaveChanges();
                            change_saved = true;
                        }
                    }
                }
            } catch (Exception ex) {
                logger.Error(ex, "An unhandled exception has occurred");
            }
            return change_saved;
        }

        #endregion Setting Extensions
    }
}
