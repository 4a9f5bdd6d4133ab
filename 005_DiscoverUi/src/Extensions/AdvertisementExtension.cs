/*
 * Syncs advertisement data between DTOs and the EfDbContext database. PromosMissingDataFiles
 * reports which advertisements reference data files that are not yet stored. The ImportDataFile
 * overloads insert those files by GUID, and ImportPromotions adds or updates the advertisement
 * rows. Each method opens and disposes its own context, so the methods share nothing but the
 * database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vengo;
using NLog;
using MiddlewareService;
using DatabaseService;

namespace Discover.Ui.Extensions
{
    public static class AdvertisementExtension
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns null, not an empty list, when an exception is logged; an empty list means every
        /// referenced file is stored.
        /// </summary>
        public static List<Guid> PromosMissingDataFiles(List<AdvertisementDTO> advertisements)
        {
            List<Guid> MissingDataFiles = null;
            try
            { 
                using (var db = new EfDbContext())
                {
                // A left outer join on the in-memory list, so the DataFiles set is enumerated and
                // each Id is compared with the GUID's default string form. Advertisements with no
                // match keep their GUID. Example: ads referencing A and B, with only A stored,
                // give [B]; two ads both referencing a missing B give [B, B].
                MissingDataFiles = advertisements.GroupJoin(db.DataFiles, p => p.DataFileGuid.ToString(), df => df.Id
                                                           , (p, g) => new { p, g })
                                                           .SelectMany(x => x.g.DefaultIfEmpty(), (d, df) => new { d, df })
                                                           .Where(x => x.df == null)
                                                           .Select(x => x.d.p.DataFileGuid).ToList();

                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred");
            }
            return MissingDataFiles;
        }

        public static bool ImportDataFile(Guid guid, byte[] data)
        {
            return ImportDataFile(new DataFileDTO() { DataFileGuid = guid, Data = data });
        }

        /// <summary>
        /// Insert-only: returns true only when a new row was written. It returns false when a row
        /// with that Id already exists, which is left untouched, or when an error was logged.
        /// </summary>
        public static bool ImportDataFile(DataFileDTO datafile)
        {
            bool ReturnValue = false;
            try
            {
                using (var db = new EfDbContext())
                {
                    var df = db.DataFiles.Where(x => x.Id == datafile.DataFileGuid.ToString()).FirstOrDefault();

                    if (df == null)
                    {
                        df = new DataFile()
                        {
                            Data = datafile.Data,
                            Id = datafile.DataFileGuid.ToString(),
                            LastAccessed = DateTime.Now,
                            Created = DateTime.Now
                        };
                        db.DataFiles.Add(df);
                        db.SaveChanges();

                        ReturnValue = true;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred");
            }
            return ReturnValue;
        }

        /// <summary>
        /// Adds or updates the Advertisement row of each DTO, by Id.
        /// </summary>
        public static void ImportPromotions(this List<AdvertisementDTO> advertisements)
        {
            using (var db = new EfDbContext())
            {
                foreach (var dto in advertisements)
                {
                    var ad = db.Advertisements.FirstOrDefault(x => x.Id == dto.Id);
                    if (ad == null)
                    {
                        ad = new Advertisement { Id = dto.Id };
                        db.Advertisements.Add(ad);
                    }
                    // Numeric cast of PlacementType; the value is not checked against the enum's
                    // defined members.
                    ad.AdvertisementType = (AdvertisementTypes)dto.PlacementType;
                    ad.Title = dto.Title;
                    ad.Description = dto.Description;
                    ad.StartDate = dto.StartDate;
                    ad.EndDate = dto.EndDate;
                    ad.ScreenSaver = dto.ScreenSaver;
                    ad.HomeScreen = dto.HomeScreen;
                    ad.FullScreen = dto.FullScreen;
                    ad.ShowTitle = dto.ShowTitle;
                    ad.ProductId = dto.ProductId;
                    ad.LastUpdatedUtc = dto.LastUpdated;
                    ad.DataFileGuid = dto.DataFileGuid.ToString();
                }
                // One save for the whole list commits all the changes together; exceptions are not
                // caught here and reach the caller.
                db.SaveChanges();
            }
        }
    }
}
