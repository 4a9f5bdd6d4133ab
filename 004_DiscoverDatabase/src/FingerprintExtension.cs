/*
 * Static lookups over the Fingerprints set, each query running in its own short-lived EfDbContext.
 * Both methods catch and log failures and return an empty list or false instead of throwing.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DatabaseService
{
    public static class FingerprintExtension
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Gets the fingerprints by identity.
        /// </summary>
        public static List<Fingerprint> GetFingerprintsByIdentity(string identity)
        {
            // The list starts empty, so a failed query returns an empty list rather than null.
            List<Fingerprint> fingerprints = new List<Fingerprint>();

            try
            {
                using (EfDbContext ctx = new EfDbContext())
                {
                    fingerprints = ctx.Fingerprints.Where(fp => fp.Identity == identity).ToList();
                }

                // Duplicates are only logged; all matches are still returned to the caller.
                if (fingerprints.Count > 1)
                {
                    logger.Warn($"GetFingerprintsByIdentity - Multiple fingerprints: ({fingerprints.Count}) match given identity ({identity})");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "GetFingerprintsByIdentity - an unhandled exception has occurred");
            }

            return fingerprints;
        }

        /// <summary>
        /// Determines whether [is fingerprint registered] [the specified account identifier].
        /// </summary>
        /// <param name="accountId">The account identifier.</param>
        public static bool IsFingerprintRegistered(string accountId)
        {
            try
            {
                // A null or empty id returns false without touching the database.
                if (!string.IsNullOrEmpty(accountId))
                {
                    using (EfDbContext ctx = new EfDbContext())
                    {
                        return ctx.Fingerprints.Where(x => x.AccountId == accountId).Any();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "GetFingerprintsByIdentity - an unhandled exception has occurred");
            }

            // This line is reached for an empty id, for no match or after a caught exception, so
            // false does not tell these cases apart.
            return false;
        }
    }
}
