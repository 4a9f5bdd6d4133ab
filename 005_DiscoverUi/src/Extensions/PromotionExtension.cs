/*
 * Checks promotion data-file references against the DataFiles table and inserts missing data-file
 * rows, opening a new EfDbContext on each call. PromosMissingDataFiles reports which promotion
 * GUIDs have no stored row. ImportDataFile adds a row for a GUID only when none exists yet. Both
 * log exceptions and swallow them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Discover.Database;
using MiddlewareService;

namespace Discover.Ui.Extensions {
    public static class PromotionExtension {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        #region Promotion DataFile Extension

        /// <summary>
        /// Returns null, not an empty list, when the query throws. If two promotions share the same
        /// missing GUID, that GUID appears twice.
        /// </summary>
        public static List<Guid> PromosMissingDataFiles(List<PromotionDTO> promotions) {
            List<Guid> datafilesIds = null;
            try {
                using (EfDbContext db = new EfDbContext()) {
                    // Because promotions is an in-memory list, this left join runs in LINQ to
                    // Objects and reads every DataFiles row. Keys match only by exact string
                    // equality with the Guid's lowercase hyphenated form.
                    datafilesIds = promotions
                                    .GroupJoin(db.DataFiles,   // inner collection
                                      p => p.DataFileGuid.ToString(), // outer key selector
                                      df => df.Id,      // inner key selector
                                      (p, g) => new { p, g })  // result selector
                                    .SelectMany(d => d.g.DefaultIfEmpty(), (d, df) => new { d, df })
                                    .Where(d => d.df == null)
                                    .Select(d => d.d.p.DataFileGuid)
                                    .ToList();
                }
            } catch (Exception ex) {
                logger.Error(ex, "An unhandled exception has occurred");
            }
            return datafilesIds;
        }

        /// <summary>
        /// Wraps the arguments in a DataFileDTO for the overload below.
        /// </summary>
        public static bool ImportDataFile(Guid guid, byte[] data) {
            return ImportDataFile(new DataFileDTO() { DataFileGuid = guid, Data = data });
        }

        public static bool ImportDataFile(DataFileDTO datafile) {
            var added = false;

            try {
                using (EfDbContext db = new EfDbContext()) {
                    var df = db.DataFiles.Where(d => d.Id == datafile.DataFileGuid.ToString()).FirstOrDefault();
                    // An existing row is left unchanged even if its Data differs. So false means
                    // either the row was already present or the save failed.
                    if (df == null) {
                        df = new DataFile() {
                            Data = datafile.Data,
                            Id = datafile.DataFileGuid.ToString()
                        };
                        db.DataFiles.Add(df);
                        db.SaveChanges();
                        added = true;
                    }
                }
            } catch (Exception ex) {
                logger.Error(ex, "An unhandled exception has occurred");
            }

            return added;
        }

        #endregion Promotion DataFile Extension
    }
}
