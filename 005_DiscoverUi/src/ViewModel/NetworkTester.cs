/*
 * Static helpers that check whether HTTP endpoints can be reached. GetClientRequest creates one
 * shared HttpClient on first use, setting TLS 1.2 and the DNS refresh time process-wide, and
 * builds a request from a base URL, a path and an optional query. Ping sends a GET synchronously,
 * treats 200 or 403 as reachable, and records any exception text keyed by the base URL.
 * ToQueryString produces the encoded query part.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;

#pragma warning disable CS1591

namespace Discover.Ui.ViewModel
{
    public static class NetworkTester
    {
        /// <summary>
        /// Created in GetClientRequest; Ping calls that first, so the client is set before
        /// SendAsync runs.
        /// </summary>
        private static HttpClient client;

        /// <summary>
        /// Example: {a:"1", b:"x y"} gives "?a=1&amp;b=x%20y", and an empty dictionary gives "".
        /// </summary>
        public static string ToQueryString(this Dictionary<string, string> nvc)
        {
            var sb = new System.Text.StringBuilder();
            bool first = true;

            foreach (KeyValuePair<string, string> pair in nvc)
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

        public static bool Ping(string url, string endUrl, Dictionary<string, string> queryString, Dictionary<string, string> errorMessage)
        {
            bool success = false;
            try
            {
                var request = GetClientRequest(HttpMethod.Get, url, endUrl, queryString);
                var response = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                // Wait blocks the caller; a failure surfaces as an AggregateException, and its
                // InnerException carries the underlying message.
                response.Wait();
                var message = response.Result;

                // Any other status returns false without writing to errorMessage.
                if (message.StatusCode == HttpStatusCode.OK || message.StatusCode == HttpStatusCode.Forbidden)
                    success = true;
            }
            catch (Exception ex)
            {
                if (ex.InnerException?.Message != null)
                {
                    errorMessage[url] = ex.InnerException.Message;
                }
                else
                {
                    errorMessage[url] = "An error occured";
                }
            }
            return success;
        }

        public static HttpRequestMessage GetClientRequest(HttpMethod method, string uri, string action, Dictionary<string, string> queryString)
        {
            Uri reqUri;
            var queryStr = string.Empty;
            if (queryString != null)
            {
                queryStr = ToQueryString(queryString);
            }

            // The ServicePointManager settings are global and affect every request in the process.
            if (client == null)
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                ServicePointManager.DnsRefreshTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;
                client = new HttpClient(new HttpClientHandler
                {
                    AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
                });
            }
            reqUri = new Uri(uri + action + queryStr);
            var message = new HttpRequestMessage(method, reqUri);

            // Sets a 20-second connection lease for this endpoint, after which pooled connections
            // are closed and reopened.
            ServicePointManager.FindServicePoint(reqUri).ConnectionLeaseTimeout = (int)TimeSpan.FromSeconds(20).TotalMilliseconds; ;

            return message;
        }
    }
}
