/*
 * Keeps an in-memory copy of the stored fingerprint records next to their deserialized Fmd
 * templates, and matches a captured template against that copy with the DPUruNet comparison
 * library. Start loads both lists from the database and Stop empties them. Adding or removing an
 * account's fingerprint writes to the database first, then updates the in-memory copy. The two
 * lists are index-aligned: the Fmd at position i belongs to the Fingerprint at position i, which
 * is how a match index from Identify becomes a record. Until Start runs, the template list is
 * empty and identification returns null.
 */
using ConfigurationService;
using DatabaseService;
using DeviceService.Devices;
using DPUruNet;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FingerprintService
{
    public interface iFingerprintService
    {
        int ComparisonThreshold { get; set; }
        Fingerprint IdentifyFingerprint(object fmd);
        Fingerprint GetAccountFingerprint(string accountId);
        Fingerprint AddAccountFingerprint(string accountId, List<FingerprintData> enrollment, string tokenData);
        void RemoveAccountFingerprint(string accountId);
        void Start();
        void Stop();
    }

    public class FingerprintService : iFingerprintService
    {
        private List<Fingerprint> localFingerprints;
        /// <summary>
        /// Parallel to localFingerprints: every clear, reload and add in this class touches both
        /// lists, so their indexes stay matched.
        /// </summary>
        private List<Fmd> localFmds; 

        public int ComparisonThreshold { get; set; }

        private Logger logger = LogManager.GetCurrentClassLogger();

        public FingerprintService(iConfigurationService configurationService)
        {
            localFingerprints = new List<Fingerprint>();
            localFmds = new List<Fmd>();

            // 10000 is the default handed to the configuration lookup; the value ends up as the
            // threshold score given to Comparison.Identify.
            ComparisonThreshold = configurationService.GetValue(SettingNames.DEVICES_DP4500COMPARISONTHRESHOLD, 10000);
        }

        public Fingerprint IdentifyFingerprint(object fmd)
        {
            Fingerprint result = null;

            try
            {
                // With no templates loaded the comparison is skipped and null is returned.
                if (localFmds.Count > 0)
                {
                    // Compares view 0 of the probe against every loaded template and asks for at
                    // most one candidate. A probe that is not an Fmd makes the cast throw, which
                    // the catch below turns into a null result.
                    IdentifyResult identifyResult = Comparison.Identify((Fmd)fmd, 0, localFmds, ComparisonThreshold, 1);

                    if (identifyResult.ResultCode == Constants.ResultCode.DP_SUCCESS)
                    {
                        if (identifyResult.Indexes.Any())
                        {
                            // Indexes[0][0] is the best candidate's position in localFmds. Because
                            // the lists are aligned, a match at template 3 returns
                            // localFingerprints[3].
                            result = localFingerprints[identifyResult.Indexes[0][0]];
                            logger.Info($"FingerprintService Identify - Fingerprint Located @ {identifyResult.Indexes[0][0]}");
                        }
                        else
                        {
                            logger.Warn("FingerprintService Identify - Fingerprint lookup Failed");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are only logged, so callers get null both for no match and for a failure.
                logger.Error(e, "FingerpintService Identify - An unhandled exception has occurred");
            }

            return result;
        }

        public void Start()
        {
            InitFmdDatabase();
        }

        public void Stop()
        {
            localFmds.Clear();
            localFingerprints.Clear();
        }

        private void InitFmdDatabase()
        {
            using (EfDbContext database = new EfDbContext())
            {
                // Ordering by Id keeps the list order, and so the match positions, the same across
                // reloads.
                List<Fingerprint> loadedFingerprints = database.Fingerprints.OrderBy(fp => fp.Id).ToList();
                logger.Info($"FingerprintService - Local Fingerprints database loaded, {loadedFingerprints.Count} Fingerprints loaded, starting Fmd Data Init");
                localFingerprints = new List<Fingerprint>();

                localFmds.Clear();
                // A record whose FmdData fails to deserialize is logged and left out of both
                // lists, so the two lists keep the same counts.
                foreach (Fingerprint x in loadedFingerprints)
                {
                    try
                    {
                        Fmd loadedFmd = (Fmd)Fmd.DeserializeXml(x.FmdData);
                        localFmds.Add(loadedFmd);
                        localFingerprints.Add(x);
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, $"FingerprintService - Fmd Data Init failed for Fingerprint {x.Id}");
                    }
                }
                logger.Info($"FingerprintService - Local Fmd dataset loaded, {localFmds.Count} Fmds extracted");
            }
        }

        public Fingerprint GetAccountFingerprint(string accountId)
        {
            Fingerprint result = null;

            try
            {
                using (EfDbContext database = new EfDbContext())
                {
                    // Only the first record for the account is returned, even if several are
                    // stored; on any exception the result stays null.
                    result = database.Fingerprints.Where(fp => fp.AccountId == accountId).FirstOrDefault();

                    if (result != null)
                    {
                        logger.Info($"FingerprintService GetAccountFingerprint - Local Fingerprints located for account ID {accountId}, created {result.Created}");
                    }
                    else
                    {
                        logger.Info($"FingerprintService GetAccountFingerprint - No fingerprints located for account ID {accountId}");
                    }
                }
            } 
            catch (Exception e)
            {
                logger.Error(e, "FingerprintService GetAccountFingerprint - An unhandled exception has occurred");
            }

            return result;
        }

        public Fingerprint AddAccountFingerprint(string accountId, List<FingerprintData> enrollment, string tokenData)
        {
            Fingerprint result = null;

            try
            {
                Fmd fmd = null;

                // An empty enrollment list stores nothing and returns null.
                if (enrollment.Any())
                {
                    // Merges the per-capture Fmds into one ISO enrollment template.
                    DataResult<Fmd> enrollmentResult = Enrollment.CreateEnrollmentFmd(Constants.Formats.Fmd.ISO, enrollment.Select(x => x.Fmd));

                    if (enrollmentResult.ResultCode == Constants.ResultCode.DP_SUCCESS)
                    {
                        // A match means this finger is already enrolled, under any account. That
                        // existing record is returned and fmd stays null, so nothing new is saved.
                        result = IdentifyFingerprint(enrollmentResult.Data);

                        if (result == null)
                        {
                            fmd = enrollmentResult.Data;
                        }
                        else
                        {
                            logger.Error($"FingerprintService AddAccountFingerprint - Fingerprint Enrollment Failure:  Already exists in database");
                        }
                    }
                    else
                    {
                        logger.Error($"FingerprintService AddAccountFingerprint - Fingerprint Enrollment Failure: {enrollmentResult.ResultCode.ToString()}");
                    }
                }

                // fmd is only set when enrollment succeeded and no duplicate was found.
                if (fmd != null)
                {
                    using (EfDbContext database = new EfDbContext())
                    {
                        result = new Fingerprint
                        {
                            AccountId = accountId,
                            FmdData = Fmd.SerializeXml(fmd),
                            TokenData = tokenData,
                            Created = DateTime.Now,
                            LastAccessed = DateTime.Now
                        };

                        database.Fingerprints.Add(result);
                        // SaveChanges runs before the in-memory lists change, so if it throws, the
                        // catch is reached with both lists untouched.
                        database.SaveChanges();

                        // Appending to both lists at the same position keeps them aligned without
                        // a full reload.
                        localFingerprints.Add(result);
                        localFmds.Add(fmd);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "FingerprintService AddAccountFingerprint - An unhandled exception has occurred");
            }

            return result;
        }

        public void RemoveAccountFingerprint(string accountId)
        {
            try
            {
                using (EfDbContext database = new EfDbContext())
                {
                    // Every record for the account is removed, not only the first one that
                    // GetAccountFingerprint would return.
                    List<Fingerprint> fingerprints = database.Fingerprints.Where(fp => fp.AccountId == accountId).ToList();
                    logger.Info($"FingerprintService RemoveAccountFingerprint - Removing {fingerprints.Count()} fingerprints attached to this accountId {accountId}");

                    database.Fingerprints.RemoveRange(fingerprints);
                    database.SaveChanges();
                    // Rebuilding both lists from the database after the delete keeps them aligned.
                    // It avoids having to find and remove the matching entries from each list.
                    // InitFmdDatabase opens its own context.
                    InitFmdDatabase();
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "FingerprintService AddAccountFingerprint - An unhandled exception has occurred");
            }
        }

    }
}
