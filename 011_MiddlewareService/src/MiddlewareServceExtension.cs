/*
 * Holds two static helpers: one builds a URL query string from a string dictionary with escaped
 * keys and values, and the other returns the newest bill collection date from the database, or a
 * minimum-date fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseService;
using NLog;

namespace MiddlewareService
{
    public static class MiddlewareServceExtension
    {
        /// <summary>
        /// An empty dictionary yields an empty string; otherwise pairs appear in enumeration order,
        /// e.g. {a:"1", b:"x y"} gives "?a=1&amp;b=x%20y". A null value makes Uri.EscapeDataString
        /// throw.
        /// </summary>
        public static string ToQueryString(this Dictionary<string, string> nvc)
        {
            var sb = new System.Text.StringBuilder();
            bool first = true;
            foreach (var pair in nvc)
            {
                if (!first)
                {
                    sb.Append("&");
                }
                else
                {
                    sb.Append("?");
                }

                sb.AppendFormat("{0}={1}", Uri.EscapeDataString(pair.Key), Uri.EscapeDataString(pair.Value));
                first = false;
            }

            return sb.ToString();
        }

        public static DateTime GetLastCollection()
        {
            // This value is returned both when no bill has a collection date and when the query
            // fails, so callers cannot tell those cases apart.
            DateTime lastCollection = DateTime.MinValue.ToUniversalTime();
            try
            {
                using (var context = new EfDbContext())
                {
                    var bill = context.Bills
                        .Where(b => b.CollectionDate != null)
                        .OrderByDescending(b => b.CollectionDate)
                        .FirstOrDefault();
                    if (bill != null)
                    {
                        lastCollection = bill.CollectionDate.Value;
                    }
                }
            }
            catch (Exception exception)
            {
                // The exception is logged and not rethrown, so the caller gets the fallback date.
                logger.Error(exception, "An unhandled exception has occurred");
            }
            return lastCollection;
        }
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
    }
}
