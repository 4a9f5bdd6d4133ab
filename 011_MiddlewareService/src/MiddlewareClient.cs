/*
 * Wraps a remote HTTP API that is addressed per named equipment. Each public call builds its
 * request through GetClientRequest, usually adds an x-api-key header from GetApiKey, and sends it
 * synchronously on one shared HttpClient. It then turns the reply into DTOs, a bool or a command
 * string. GetClientRequest must run before any send, because it creates the HttpClient that the
 * callers then use directly. Replies are read as JSON except the badge list, which is CSV; most
 * calls raise Unauthorized on a 401, log other non-success codes as errors, and catch and log
 * exceptions as warnings, so failures reach callers only as null, empty or false results.
 */
using CsvHelper;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;

namespace MiddlewareService
{
    /// <summary>
    /// Holds one base address and one key per instance, plus one lazily created HttpClient that
    /// every call on that instance shares for as long as the instance lives.
    /// </summary>
    public class MiddlewareClient
    {
        /// <summary>
        /// Shared by all instances: non-success status codes are logged as errors and caught
        /// exceptions as warnings.
        /// </summary>
        static NLog.Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// After construction this always ends in a slash, so action paths can be appended without
        /// adding a separator.
        /// </summary>
        string uri;
        /// <summary>
        /// Read only through GetApiKey, which decides whether the keyed calls send anything at all.
        /// </summary>
        string apiKey;
        /// <summary>
        /// Null until the first GetClientRequest call; every send method dereferences it right
        /// after calling that method.
        /// </summary>
        HttpClient client;

        /// <summary>
        /// Raised with EventArgs.Empty when a call gets HTTP 401, except in Ping, PostProvision and
        /// GetBadges, which never raise it.
        /// </summary>
        public event EventHandler Unauthorized;

        public MiddlewareClient(string uri, string apiKey)
        {
            this.uri = uri;
            // Appending the slash keeps the concatenation in GetClientRequest well formed: a base
            // ending in svc plus the action api/ping/X becomes svc/api/ping/X rather than
            // svcapi/ping/X. A null uri throws NullReferenceException here.
            if (!uri.EndsWith("/"))
            {
                this.uri += "/";
            }
            // Stored as given; a null or empty key is not rejected here, but it makes GetApiKey
            // fail, so the keyed calls then send nothing.
            this.apiKey = apiKey;
        }

        [Conditional("DEBUG")]
        public void DebugIgnoreSslCert()
        {
            // FOR DEBUG ONLY!
            // Allow self-signed certificate.
            System.Net.ServicePointManager.ServerCertificateValidationCallback +=
                (se, cert, chain, sslerror) =>
                {
                    return true;
                };
        }

        /// <summary>
        /// Builds the request that every API method sends and, on first use, creates the shared
        /// HttpClient those methods send it with. Callers read the client field right after this
        /// returns, so it must be called before any SendAsync. The query always starts with
        /// api-version 3.1, and caller entries are merged after it.
        /// </summary>
        public HttpRequestMessage GetClientRequest(HttpMethod method, string action, Dictionary<string, string> queryString = null)
        {
            // Create the client if it doesn't exist
            if (client == null)
            {
                // ServicePointManager settings are process-wide, so they affect every HTTP
                // connection in the process, not only this client; they are set only once, when
                // the client is first created.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                // DNS lookups are cached for one minute, which is 60000 ms after the conversion.
                ServicePointManager.DnsRefreshTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;
                // The handler requests gzip or deflate bodies and unpacks them transparently, so
                // ReadAsStringAsync later sees plain text.
                client = new HttpClient(new HttpClientHandler() { AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate });
            }

            // Create a request message to populate outgoing headers and contents
            Uri clientUri;
            var filter = new Dictionary<string, string>
            {
                {"api-version", "3.1" }
            };
            if (queryString != null)
            {
                // Concat keeps api-version first. ToDictionary throws ArgumentException if the
                // caller also passes an api-version key, and the calling method's catch turns that
                // into a logged warning and a default result.
                filter = filter.Concat(queryString).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            }
            // Plain string concatenation: an action must not start with a slash, because the
            // constructor's trailing slash supplies the separator. For GetFile the URI is the base
            // plus api/DataFile/name plus whatever ToQueryString produces from api-version and
            // dataFileGuid.
            clientUri = new Uri(uri + action + filter.ToQueryString());

            // Create the request message, and configure the service point's lease timeout to 1 minute
            var request = new HttpRequestMessage(method, clientUri);
            // A one-minute lease on this endpoint's service point closes pooled connections after
            // a minute. Together with the shorter DNS refresh above, this makes the long-lived
            // HttpClient reconnect and resolve the host again.
            ServicePointManager.FindServicePoint(clientUri).ConnectionLeaseTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;

            return request;
        }

        /// <summary>
        /// Returns true and the configured key through the out parameter. For a null or empty key
        /// it returns false with apiKey set to empty. Each caller then skips the send and returns
        /// its default: GetProducts, for example, builds the request but returns null without
        /// sending it.
        /// </summary>
        public bool GetApiKey(out string apiKey)
        {
            bool success = false;
            apiKey = string.Empty;

            if (!string.IsNullOrEmpty(this.apiKey))
            {
                apiKey = this.apiKey;
                success = true;
            }

            return success;
        }

        /// <summary>
        /// GetProducts
        /// \Api\Products
        /// </summary>
        public List<ProductDTO> GetProducts(string equipmentName = null)
        {
            // Null is the result on every failure path: missing key, 401, other error status or
            // exception.
            List<ProductDTO> products = null;

            try
            {
                // A null or empty name selects the unfiltered products endpoint; otherwise the
                // name becomes an extra path segment.
                string action = string.IsNullOrEmpty(equipmentName) ? $"api/products" : $"api/products/{equipmentName}";
                var clientRequest = GetClientRequest(HttpMethod.Get, action);

                string apiKey;
                if (GetApiKey(out apiKey))
                {
                    clientRequest.Headers.Add("x-api-key", apiKey);
                    // ResponseContentRead makes SendAsync complete only after the whole body is
                    // buffered, so the later ReadAsStringAsync reads from memory.
                    var responseTask = client.SendAsync(clientRequest, HttpCompletionOption.ResponseContentRead);
                    // Wait blocks the calling thread. A network failure or the client timeout
                    // comes out of Wait as an AggregateException, which the catch below logs.
                    responseTask.Wait();
                    var response = responseTask.Result;
                    if (response.IsSuccessStatusCode)
                    {
                        var readResponseTask = response.Content.ReadAsStringAsync();
                        readResponseTask.Wait();
                        // Newtonsoft returns null for a JSON null body, so even a successful reply
                        // can yield null here.
                        products = JsonConvert.DeserializeObject<List<ProductDTO>>(readResponseTask.Result);
                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // Handlers run synchronously inside the try, so an exception thrown by a
                        // subscriber is caught and logged like a request failure, and the method
                        // still returns null.
                        Unauthorized?.Invoke(this, EventArgs.Empty);
                    }
                    else
                    {
                        // Any other non-success code is logged with its status and reason phrase,
                        // the event is not raised, and null is returned.
                        logger.Error($"GetProducts Error: Server responded with ({response.StatusCode}){response.ReasonPhrase} for {equipmentName}");
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Warn(ex, $"An unhandled exception has occurred");
            }

            return products;
        }

        /// <summary>
        /// GetPlanograms
        /// \Api\planogram
        /// </summary>
        public List<PlanogramSlotDTO> GetPlanograms(string equipmentName = null)
        {
            // Starts as an empty list, so a missing name, missing key, error status or exception
            // all return an empty list rather than null; only a JSON null body replaces it with
            // null.
            List<PlanogramSlotDTO> planogramSlots = new List<PlanogramSlotDTO>();

            try
            {
                // Unlike GetProducts, a null or empty name sends nothing at all and the empty list
                // is returned.
                if (!string.IsNullOrEmpty(equipmentName))
                {
                    var clientRequest = GetClientRequest(HttpMethod.Get, $"api/planogram/{equipmentName}");
                    string apiKey;
                    if (GetApiKey(out apiKey))
                    {
                        clientRequest.Headers.Add("x-api-key", apiKey);
                        var responseTask = client.SendAsync(clientRequest, HttpCompletionOption.ResponseContentRead);
                        responseTask.Wait();
                        var response = responseTask.Result;
                        if (response.IsSuccessStatusCode)
                        {
                            var readResponseTask = response.Content.ReadAsStringAsync();
                            readResponseTask.Wait();
                            planogramSlots = JsonConvert.DeserializeObject<List<PlanogramSlotDTO>>(readResponseTask.Result);
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            Unauthorized?.Invoke(this, EventArgs.Empty);
                        }
                        else
                        {
                            logger.Error($"GetPlanograms Error: Server responded with ({response.StatusCode}){response.ReasonPhrase} for {equipmentName}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Warn(ex, $"An unhandled exception has occurred");
            }

            return planogramSlots;
        }

        /// <summary>
        /// GetDisplayograms
        /// \Api\Displayograms
        /// </summary>
        public List<DisplayogramDTO> GetDisplayograms(string equipmentName = null)
        {
            // Same contract as GetPlanograms: an empty list on every failure path, and a request
            // only for a non-empty name.
            List<DisplayogramDTO> displayograms = new List<DisplayogramDTO>();

            try
            {
                if (!string.IsNullOrEmpty(equipmentName))
                {
                    var clientRequest = GetClientRequest(HttpMethod.Get, $"api/displayograms/{equipmentName}");
                    string apiKey;
                    if (GetApiKey(out apiKey))
                    {
                        clientRequest.Headers.Add("x-api-key", apiKey);
                        var responseTask = client.SendAsync(clientRequest, HttpCompletionOption.ResponseContentRead);
                        responseTask.Wait();
                        var response = responseTask.Result;
                        if (response.IsSuccessStatusCode)
                        {
                            var readResponseTask = response.Content.ReadAsStringAsync();
                            readResponseTask.Wait();
                            displayograms = JsonConvert.DeserializeObject<List<DisplayogramDTO>>(readResponseTask.Result);
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            Unauthorized?.Invoke(this, EventArgs.Empty);
                        }
                        else
                        {
                            logger.Error($"GetPlanograms Error: Server responded with ({response.StatusCode}){response.ReasonPhrase} for {equipmentName}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Warn(ex, $"An unhandled exception has occurred");
            }

            return displayograms;
        }

        /// <summary>
        /// GetProductImage
        /// \Api\ProductImage
        /// </summary>
        public ProductImageDTO GetProductImage(string equipmentName, string productCode, string imageType)
        {
            // Null on any failure, including a missing key.
            ProductImageDTO image = null;

            try
            {
                var dictionary = new Dictionary<string, string>();
                dictionary.Add("productCode", productCode);
                dictionary.Add("imageType", imageType);

                // productCode and imageType travel as query parameters after api-version, while
                // the equipment name is a path segment. The name is not checked, so an empty one
                // ends the path at api/productimage/.
                var clientRequest = GetClientRequest(HttpMethod.Get, $"api/productimage/{equipmentName}", dictionary);
                string apiKey;
                if (GetApiKey(out apiKey))
                {
                    clientRequest.Headers.Add("x-api-key", apiKey);
                    var responseTask = client.SendAsync(clientRequest, HttpCompletionOption.ResponseContentRead);
                    responseTask.Wait();
                    var response = responseTask.Result;
                    if (response.IsSuccessStatusCode)
                    {
                        var readResponseTask = response.Content.ReadAsStringAsync();
                        readResponseTask.Wait();
                        // A single JSON object is expected here, not a list.
                        image = JsonConvert.DeserializeObject<ProductImageDTO>(readResponseTask.Result);
                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        Unauthorized?.Invoke(this, EventArgs.Empty);
                    }
                    else
                    {
                        logger.Error($"GetProductImage Error: Server responded with ({response.StatusCode}){response.ReasonPhrase} for {equipmentName}");
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Warn(ex, $"An unhandled exception has occurred");
            }

            return image;
        }

        /// <summary>
        /// GetProductImages
        /// \Api\ProductImages
        /// </summary>
        public List<ProductImageDTO> GetProductImages(string equipmentName = null)
        {
            // Empty list on every failure path, as in GetPlanograms.
            List<ProductImageDTO> images = new List<ProductImageDTO>();

            try
            {
                // There is no name check: a null name interpolates as empty text, which gives
                // api/productImages/ with a trailing slash.
                var clientRequest = GetClientRequest(HttpMethod.Get, $"api/productImages/{equipmentName}");
                string apiKey;
                if (GetApiKey(out apiKey))
                {
                    clientRequest.Headers.Add("x-api-key", apiKey);
                    var responseTask = client.SendAsync(clientRequest, HttpCompletionOption.ResponseContentRead);
                    responseTask.Wait();
                    var response = responseTask.Result;
                    if (response.IsSuccessStatusCode)
                    {
                        var readResponseTask = response.Content.ReadAsStringAsync();
                        readResponseTask.Wait();
                        images = JsonConvert.DeserializeObject<List<ProductImageDTO>>(readResponseTask.Result);
                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        Unauthorized?.Invoke(this, EventArgs.Empty);
                    }
                    else
                    {
                        logger.Error($"GetProductImages Error: Server responded with ({response.StatusCode}){response.ReasonPhrase} for {equipmentName}");
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Warn(ex, $"An unhandled exception has occurred");
            }

            return images;
        }

        /// <summary>
        /// Ping Service
        /// /api/ping
        /// </summary>
        public bool Ping(string equipmentName)
        {
            try
            {
                // No x-api-key header is added, so GetApiKey's result has no effect on this call,
                // and a 401 does not raise Unauthorized.
                var clientRequest = GetClientRequest(HttpMethod.Get, $"api/ping/{equipmentName}");
                var responseTask = client.SendAsync(clientRequest, HttpCompletionOption.ResponseContentRead);
                responseTask.Wait();
                var response = responseTask.Result;
                // Any non-success status throws HttpRequestException here, and the catch logs it
                // before the method returns false.
                response.EnsureSuccessStatusCode();

                var readResponseTask = response.Content.ReadAsStringAsync();
                readResponseTask.Wait();
                // The body must be PONG apart from letter case: pong matches, but a JSON-quoted
                // "PONG" or one with trailing whitespace does not, and either of those returns
                // false.
                if (string.Equals(readResponseTask.Result, "PONG", StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                logger.Warn(ex, $"An unhandled exception has occurred");
            }

            return false;
        }

        /// <summary>
        /// PostSales
        /// \api\sales
        /// </summary>
        public bool PostSales(string equipmentName, List<SaleDTO> sales)
        {
            // False unless every step succeeds, including the body check below.
            bool success = false;

            try
            {
                if (!string.IsNullOrEmpty(equipmentName))
                {
                    var clientRequest = GetClientRequest(HttpMethod.Post, $"api/sales/{equipmentName}");

                    string apiKey;
                    if (GetApiKey(out apiKey))
                    {
                        clientRequest.Headers.Add("x-api-key", apiKey);

                        // The whole list is serialized as one JSON array; a null list serializes
                        // to the JSON literal null and is still sent.
                        var jsonContent = JsonConvert.SerializeObject(sales);
                        // StringContent with these arguments sends the body with Content-Type
                        // application/json and charset utf-8.
                        clientRequest.Content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

                        var responseTask = client.SendAsync(clientRequest, HttpCompletionOption.ResponseContentRead);
                        responseTask.Wait();
                        var response = responseTask.Result;
                        if (response.IsSuccessStatusCode)
                        {
                            var readResponseTask = response.Content.ReadAsStringAsync();
                            readResponseTask.Wait();

                            // A 2xx status alone is not success: the body must read true, ignoring
                            // case. True therefore passes, while an empty body or a quoted "true"
                            // leaves the result false.
                            if (string.Equals(readResponseTask.Result, "true", StringComparison.CurrentCultureIgnoreCase))
                            {
                                success = true;
                            }
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            Unauthorized?.Invoke(this, EventArgs.Empty);
                        }
                        else
                        {
                            logger.Error($"PostSales Error: Server responded with ({response.StatusCode}){response.ReasonPhrase} for {equipmentName}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Warn(ex, $"An unhandled exception has occurred");
            }

            return success;
        }

        /// <summary>
        /// PostReloads
        /// \api\reloads
        /// </summary>
        public bool PostReloads(string equipmentName, List<ReloadDTO> reloads)
        {
            // Same rule as PostSales: true only when the server answers 2xx with a body of true.
            bool success = false;

            try
            {
                if (!string.IsNullOrEmpty(equipmentName))
                {
                    var clientRequest = GetClientRequest(HttpMethod.Post, $"api/reloads/{equipmentName}");

                    string apiKey;
                    if (GetApiKey(out apiKey))
                    {
                        clientRequest.Headers.Add("x-api-key", apiKey);

                        var jsonContent = JsonConvert.SerializeObject(reloads);
                        clientRequest.Content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

                        var responseTask = client.SendAsync(clientRequest, HttpCompletionOption.ResponseContentRead);
                        responseTask.Wait();
                        var response = responseTask.Result;
                        if (response.IsSuccessStatusCode)
                        {
                            var readResponseTask = response.Content.ReadAsStringAsync();
                            readResponseTask.Wait();

                            if (string.Equals(readResponseTask.Result, "true", StringComparison.CurrentCultureIgnoreCase))
                            {
                                success = true;
                            }
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            Unauthorized?.Invoke(this, EventArgs.Empty);
                        }
                        else
                        {
                            logger.Error($"PostReloads Error: Server responded with ({response.StatusCode}){response.ReasonPhrase} for {equipmentName}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Warn(ex, $"An unhandled exception has occurred");
            }

            return success;
        }

        /// <summary>
        /// PostCashCollection
        /// \api\cash
        /// </summary>
        public bool PostCashCollection(string equipmentName, CollectionDTO collections)
        {
            bool success = false;

            try
            {
                if (!string.IsNullOrEmpty(equipmentName))
                {
                    var clientRequest = GetClientRequest(HttpMethod.Post, $"api/cash/{equipmentName}");

                    string apiKey;
                    if (GetApiKey(out apiKey))
                    {
                        clientRequest.Headers.Add("x-api-key", apiKey);

                        // A single CollectionDTO is sent, so the body is one JSON object rather
                        // than an array.
                        var jsonContent = JsonConvert.SerializeObject(collections);
                        clientRequest.Content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

                        var responseTask = client.SendAsync(clientRequest, HttpCompletionOption.ResponseContentRead);
                        responseTask.Wait();
                        var response = responseTask.Result;
                        if (response.IsSuccessStatusCode)
                        {
                            var readResponseTask = response.Content.ReadAsStringAsync();
                            readResponseTask.Wait();

                            // Same body check as PostSales: a 2xx reply whose body is not true
                            // still returns false.
                            if (string.Equals(readResponseTask.Result, "true", StringComparison.CurrentCultureIgnoreCase))
                            {
                                success = true;
                            }
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            Unauthorized?.Invoke(this, EventArgs.Empty);
                        }
                        else
                        {
                            logger.Error($"PostCashCollection Error: Server responded with ({response.StatusCode}){response.ReasonPhrase} for {equipmentName}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Warn(ex, $"An unhandled exception has occurred");
            }

            return success;
        }

        /// <summary>
        /// Heartbeat
        /// \api\Heartbeat
        /// </summary>
        public bool Heartbeat(string equipmentName, out string responseCommand, string subComponentIpAddress = "")
        {
            bool success = false;
            // Assigned up front because an out parameter must be set on every path, including the
            // early exits and the catch. It stays empty unless a 2xx reply arrives.
            responseCommand = string.Empty;

            try
            {
                if (!string.IsNullOrEmpty(equipmentName))
                {
                    var clientRequest = GetClientRequest(HttpMethod.Get, $"api/Heartbeat/{equipmentName}");

                    string apiKey;
                    if (GetApiKey(out apiKey))
                    {
                        clientRequest.Headers.Add("x-api-key", apiKey);
                        // The subcomponentIpAddress header is sent only when a non-empty value is
                        // passed; the default empty string leaves it out.
                        if (!string.IsNullOrEmpty(subComponentIpAddress))
                        {
                            clientRequest.Headers.Add("subcomponentIpAddress", subComponentIpAddress);
                        }

                        var responseTask = client.SendAsync(clientRequest, HttpCompletionOption.ResponseContentRead);
                        responseTask.Wait();
                        var response = responseTask.Result;
                        if (response.IsSuccessStatusCode)
                        {
                            var readResponseTask = response.Content.ReadAsStringAsync();
                            readResponseTask.Wait();
                            // Any 2xx reply counts as success, and the raw body is returned
                            // unparsed as the command, which may be an empty string.
                            responseCommand = readResponseTask.Result;
                            success = true;
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            Unauthorized?.Invoke(this, EventArgs.Empty);
                        }
                        else
                        {
                            logger.Error($"Heartbeat Error: Server responded with ({response.StatusCode}){response.ReasonPhrase} for {equipmentName}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Warn(ex, $"An unhandled exception has occurred");
            }

            return success;
        }

        /// <summary>
        /// Heartbeat
        /// \api\Heartbeat
        /// </summary>
        public bool Heartbeat(string equipmentName, string subComponentIpAddress)
        {
            string responseCommand;
            // Discards the command text and returns only the success flag. A call with two plain
            // strings binds to this overload, because the other one needs the out keyword.
            return Heartbeat(equipmentName, out responseCommand, subComponentIpAddress);
        }

        /// <summary>
        /// PostProvision
        /// \api\Provision
        /// </summary>
        public ProvisionResponseDTO PostProvision(ProvisionRequestDTO provisionRequest)
        {
            ProvisionResponseDTO response = null;

            try
            {
                // The only POST sent without an x-api-key header and without an equipment name in
                // the path. A 401 here is logged like any other error instead of raising
                // Unauthorized.
                var clientRequest = GetClientRequest(HttpMethod.Post, $"api/Provision");

                var jsonContent = JsonConvert.SerializeObject(provisionRequest);
                clientRequest.Content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

                var responseTask = client.SendAsync(clientRequest, HttpCompletionOption.ResponseContentRead);
                responseTask.Wait();
                var httpResponse = responseTask.Result;
                if (httpResponse.IsSuccessStatusCode)
                {
                    var readResponseTask = httpResponse.Content.ReadAsStringAsync();
                    readResponseTask.Wait();
                    string responseString = readResponseTask.Result;
                    // An empty 2xx body leaves the result null rather than passing empty text to
                    // the deserializer.
                    if (!string.IsNullOrEmpty(responseString))
                    {
                        response = JsonConvert.DeserializeObject<ProvisionResponseDTO>(responseString);
                    }
                }
                else
                {
                    logger.Error($"MetadataUpdate Error: Server responded with ({httpResponse.StatusCode}){httpResponse.ReasonPhrase} for {provisionRequest.tag}");
                }
            }
            catch (Exception ex)
            {
                logger.Warn(ex, $"An unhandled exception has occurred");
            }

            return response;
        }

        /// <summary>
        /// MetadataUpdate
        /// \api\MetadataUpdate
        /// </summary>
        public bool MetadataUpdate(string equipmentName, MetadataDTO equipment)
        {
            bool success = false;

            try
            {
                if (!string.IsNullOrEmpty(equipmentName))
                {
                    var clientRequest = GetClientRequest(HttpMethod.Post, $"api/MetadataUpdate/{equipmentName}");

                    string apiKey;
                    if (GetApiKey(out apiKey))
                    {
                        clientRequest.Headers.Add("x-api-key", apiKey);

                        var jsonContent = JsonConvert.SerializeObject(equipment);
                        clientRequest.Content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

                        var responseTask = client.SendAsync(clientRequest, HttpCompletionOption.ResponseContentRead);
                        responseTask.Wait();
                        var response = responseTask.Result;
                        // The reply body is never read; any 2xx status counts as success.
                        if (response.IsSuccessStatusCode)
                        {
                            success = true;
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            Unauthorized?.Invoke(this, EventArgs.Empty);
                        }
                        else
                        {
                            logger.Error($"MetadataUpdate Error: Server responded with ({response.StatusCode}){response.ReasonPhrase} for {equipmentName}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Warn(ex, $"An unhandled exception has occurred");
            }

            return success;
        }

        /// <summary>
        /// GetBadges
        /// \api\Badges
        /// </summary>
        public List<BadgeDTO> GetBadges(string equipmentName)
        {
            // Null for a missing name, missing key, non-success status or network error. An empty
            // list comes back only from a CSV problem or from a header with no rows.
            List<BadgeDTO> badgePairs = null;

            try
            {
                if (!string.IsNullOrEmpty(equipmentName))
                {
                    var clientRequest = GetClientRequest(HttpMethod.Get, $"api/Badges/{equipmentName}");
                    string apiKey;
                    if (GetApiKey(out apiKey))
                    {
                        clientRequest.Headers.Add("x-api-key", apiKey);
                        var responseTask = client.SendAsync(clientRequest, HttpCompletionOption.ResponseContentRead);
                        responseTask.Wait();
                        var response = responseTask.Result;
                        // Unlike the JSON getters, a 401 throws here and is logged by the general
                        // catch, so Unauthorized is not raised for this call.
                        response.EnsureSuccessStatusCode();

                        // The body is read as a stream and parsed as CSV with the invariant
                        // culture, so VendLimit parses the same way whatever the machine's locale.
                        var readResponseTask = response.Content.ReadAsStreamAsync();
                        readResponseTask.Wait();
                        using (var sr = new StreamReader(readResponseTask.Result))
                        using (var csv = new CsvReader(sr, CultureInfo.InvariantCulture))
                        {
                            // The first Read loads the first row and ReadHeader takes it as the
                            // header, which lets GetField look columns up by name. Each later Read
                            // is one badge.
                            csv.Read();
                            csv.ReadHeader();

                            badgePairs = new List<BadgeDTO>();
                            while (csv.Read())
                            {
                                // Example: a body of BadgeNum,VendLimit followed by 1234,5 yields
                                // one BadgeDTO with BadgeNum 1234 and VendLimit 5. A missing
                                // column or a non-integer VendLimit throws a CsvHelperException.
                                badgePairs.Add(new BadgeDTO { BadgeNum = csv.GetField("BadgeNum"), VendLimit = csv.GetField<int>("VendLimit") });
                            }
                        }
                    }
                }
            }
            catch (CsvHelperException ex)
            {
                // Any CsvHelperException, for instance from an empty body, a missing column or a
                // bad number, discards the rows already read and returns an empty list instead of
                // null.
                logger.Warn(ex, "BadgeList empty");
                badgePairs = new List<BadgeDTO>();
            }
            catch (Exception ex)
            {
                logger.Warn(ex, $"An unhandled exception has occurred");
            }

            return badgePairs;
        }

        /// <summary>
        /// GetWeather
        /// \api\Weather
        /// </summary>
        public WeatherDTO GetWeather(string equipmentName)
        {
            // Null on every failure path, including a missing key.
            WeatherDTO weatherLocation = null;

            try
            {
                // There is no name check; an empty name still sends to api/weather/. An empty 2xx
                // body below leaves the result null.
                var clientRequest = GetClientRequest(HttpMethod.Get, $"api/weather/{equipmentName}");
                string apiKey;
                if (GetApiKey(out apiKey))
                {
                    clientRequest.Headers.Add("x-api-key", apiKey);
                    var responseTask = client.SendAsync(clientRequest, HttpCompletionOption.ResponseContentRead);
                    responseTask.Wait();
                    var response = responseTask.Result;
                    if (response.IsSuccessStatusCode)
                    {
                        var readResponseTask = response.Content.ReadAsStringAsync();
                        readResponseTask.Wait();
                        string responseString = readResponseTask.Result;
                        if (!string.IsNullOrEmpty(responseString))
                        {
                            weatherLocation = JsonConvert.DeserializeObject<WeatherDTO>(responseString);
                        }
                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        Unauthorized?.Invoke(this, EventArgs.Empty);
                    }
                    else
                    {
                        logger.Error($"GetWeather Error: Server responded with ({response.StatusCode}){response.ReasonPhrase} for {equipmentName}");
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Warn(ex, $"An unhandled exception has occurred");
            }

            return weatherLocation;
        }

        /// <summary>
        /// PostMessages
        /// \api\messages
        /// </summary>
        public bool PostMessages(string equipmentName, List<MessageDTO> alerts)
        {
            bool success = false;

            try
            {
                if (!string.IsNullOrEmpty(equipmentName))
                {
                    var clientRequest = GetClientRequest(HttpMethod.Post, $"api/messages/{equipmentName}");

                    string apiKey;
                    if (GetApiKey(out apiKey))
                    {
                        clientRequest.Headers.Add("x-api-key", apiKey);

                        var jsonContent = JsonConvert.SerializeObject(alerts);
                        clientRequest.Content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

                        var responseTask = client.SendAsync(clientRequest, HttpCompletionOption.ResponseContentRead);
                        responseTask.Wait();
                        var response = responseTask.Result;
                        if (response.IsSuccessStatusCode)
                        {
                            // Only the status code decides the result; unlike PostSales, the body
                            // is not read.
                            success = true;
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            Unauthorized?.Invoke(this, EventArgs.Empty);
                        }
                        else
                        {
                            logger.Error($"PostMessages Error: Server responded with ({response.StatusCode}){response.ReasonPhrase} for {equipmentName}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Warn(ex, $"An unhandled exception has occurred");
            }

            return success;
        }

        /// <summary>
        /// PostEvents
        /// \api\events
        /// </summary>
        public bool PostEvents(string equipmentName, List<EventDTO> events)
        {
            bool success = false;

            try
            {
                if (!string.IsNullOrEmpty(equipmentName))
                {
                    var clientRequest = GetClientRequest(HttpMethod.Post, $"api/events/{equipmentName}");

                    string apiKey;
                    if (GetApiKey(out apiKey))
                    {
                        clientRequest.Headers.Add("x-api-key", apiKey);

                        var jsonContent = JsonConvert.SerializeObject(events);
                        clientRequest.Content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

                        var responseTask = client.SendAsync(clientRequest, HttpCompletionOption.ResponseContentRead);
                        responseTask.Wait();
                        var response = responseTask.Result;
                        if (response.IsSuccessStatusCode)
                        {
                            // As in PostMessages, any 2xx status is success without reading the
                            // body.
                            success = true;
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            Unauthorized?.Invoke(this, EventArgs.Empty);
                        }
                        else
                        {
                            logger.Error($"PostEvents Error: Server responded with ({response.StatusCode}){response.ReasonPhrase} for {equipmentName}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Warn(ex, $"An unhandled exception has occurred");
            }

            return success;
        }

        /// <summary>
        /// GetAdvertisements
        /// \api\Advertisements
        /// </summary>
        public List<AdvertisementDTO> GetAdvertisements(string equipmentName)
        {
            // Unlike GetPlanograms, every failure here returns null rather than an empty list, so
            // callers need to check for null.
            List<AdvertisementDTO> advertisements = null;

            try
            {
                var clientRequest = GetClientRequest(HttpMethod.Get, $"api/advertisements/{equipmentName}");
                string apiKey;
                if (GetApiKey(out apiKey))
                {
                    clientRequest.Headers.Add("x-api-key", apiKey);
                    var responseTask = client.SendAsync(clientRequest, HttpCompletionOption.ResponseContentRead);
                    responseTask.Wait();
                    var response = responseTask.Result;
                    if (response.IsSuccessStatusCode)
                    {
                        var readResponseTask = response.Content.ReadAsStringAsync();
                        readResponseTask.Wait();
                        advertisements = JsonConvert.DeserializeObject<List<AdvertisementDTO>>(readResponseTask.Result);
                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        Unauthorized?.Invoke(this, EventArgs.Empty);
                    }
                    else
                    {
                        logger.Error($"GetAdvertisements Error: Server responded with ({response.StatusCode}){response.ReasonPhrase} for {equipmentName}");
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Warn(ex, $"An unhandled exception has occurred");
            }

            return advertisements;
        }

        /// <summary>
        /// GetDataFile
        /// \api\DataFile
        /// </summary>
        public DataFileDTO GetFile(string equipmentName, string dataFileId)
        {
            // Null on any failure, including a missing key.
            DataFileDTO file = null;

            try
            {
                // The id travels as the dataFileGuid query parameter after api-version and is
                // passed through as text, with no check on its format.
                var filters = new Dictionary<string, string>
                {
                    {"dataFileGuid", dataFileId }
                };

                var clientRequest = GetClientRequest(HttpMethod.Get, $"api/DataFile/{equipmentName}", filters);
                string apiKey;
                if (GetApiKey(out apiKey))
                {
                    clientRequest.Headers.Add("x-api-key", apiKey);
                    var responseTask = client.SendAsync(clientRequest, HttpCompletionOption.ResponseContentRead);
                    responseTask.Wait();
                    var response = responseTask.Result;
                    if (response.IsSuccessStatusCode)
                    {
                        var readResponseTask = response.Content.ReadAsStringAsync();
                        readResponseTask.Wait();
                        file = JsonConvert.DeserializeObject<DataFileDTO>(readResponseTask.Result);
                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        Unauthorized?.Invoke(this, EventArgs.Empty);
                    }
                    else
                    {
                        logger.Error($"GetFile Error: Server responded with ({response.StatusCode}){response.ReasonPhrase} for {equipmentName}");
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Warn(ex, $"An unhandled exception has occurred");
            }

            return file;
        }
    }
}
