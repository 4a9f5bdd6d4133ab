/*
 * Processes payments over two transports: a SOAP POS gateway through PosGatewayInterfaceClient for
 * credit verify, auth, sale, reversal and batching, and JSON REST calls over one shared HttpClient
 * for stored-value balance, purchase, reload, promo and reversal. ProcessTransaction dispatches by
 * TransactionType after classifying card swipes with GetCardDataType. Handlers record the request
 * in TransactionData, append the response to TransactionResult, set Status and call SaveToDb. The
 * isVECard field, set only by IsBarcodePayment, picks the REST base URI and authorization header
 * in GetClientRequest and the answer of HasAccountManagement, so IsBarcodePayment must run before
 * a VECard request is built.
 */
using ConfigurationService;
using CreditHandler.HeartlandPorticoService;
using DatabaseService;
using DeviceService.Devices;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.ServiceModel.Channels;
using System.Text;

namespace CreditHandler
{
    /// <summary>
    /// Instance state (isVECard, uri, client) lives in plain fields without locking, and the
    /// isVECard value left by one IsBarcodePayment call applies to every later REST request built
    /// on the same instance until the next check.
    /// </summary>
    public class Heartland : iCreditHandlerClient
    {
        /// <summary>
        /// Configured NAME setting, sent as device_serial_number in the REST purchase, load and
        /// reversal bodies; StoredValueVECardPurchase reads the same setting again for equipmentId.
        /// </summary>
        private string kioskName;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Read once in the constructor with a default of false; only StoredValueLoad consults it,
        /// to flag a still-pending dependent credit transaction as Offline.
        /// </summary>
        private bool offlineCC;
        public string StoredValueName { get; private set; }
        /// <summary>
        /// Routing flag for the REST calls: reset to false and possibly set to true by each
        /// IsBarcodePayment call, then read by GetClientRequest and HasAccountManagement. It keeps
        /// its last value until the next IsBarcodePayment call.
        /// </summary>
        private bool isVECard;
        /// <summary>
        /// Six-character prefix compared with the first six characters of the stored-value card
        /// number. In StoredValuePurchase a matching card is sent as account_info in the form
        /// "quadbb~" plus its first 15 characters, and GetCardDataType lists it as a stored-value
        /// prefix.
        /// </summary>
        private static string QUADPREFIX = "585710";
        private System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource();
        /// <summary>
        /// Overwritten on every GetClientRequest call with the base URI of the chosen route; the
        /// request error log prints it together with the action.
        /// </summary>
        private string uri;
        /// <summary>
        /// Read once at construction and sent as a Bearer token, only on VECard requests.
        /// </summary>
        private string webToken;
        /// <summary>
        /// Kept for settings read on each call, such as the URIs, the default-route token, the
        /// VECard prefix and length rules and the gateway header credentials.
        /// </summary>
        private iConfigurationService configurationService;
        /// <summary>
        /// Used to submit the dependent credit transaction of a card-funded reload and to report
        /// every completed credit reversal message.
        /// </summary>
        private iCreditHandlerService creditHandlerService;
        /// <summary>
        /// Single HttpClient created on the first GetClientRequest call and reused by every REST
        /// method of this instance on both routes; the SOAP client built in GetClient is a separate
        /// local, not this field.
        /// </summary>
        private HttpClient client;

        /// <summary>
        /// Reads the stored-value name, kiosk name, offline flag and web token once. The URIs, the
        /// default-route token, the card prefix rules and the gateway credentials are read again on
        /// each call, so changes to those settings apply without building a new instance.
        /// </summary>
        public Heartland(iCreditHandlerService creditHandlerService, iConfigurationService configurationService)
        {
            this.StoredValueName = configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_STOREDVALUENAME);
            this.kioskName = configurationService.GetValue(SettingNames.NAME);
            this.offlineCC = configurationService.GetValue(SettingNames.CREDITHANDLER_OFFLINECREDITCARDSALES, false);
            this.webToken = configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_WEBTOKEN);
            this.configurationService = configurationService;
            this.creditHandlerService = creditHandlerService;
        }

        #region TalveNo
        /// <summary>
        /// Builds a new SOAP 1.2 client over HTTPS on every call; nothing is cached and the URI is
        /// read fresh each time. It returns null when the URI setting is empty or construction
        /// throws, and both cases are only logged, so SendMessage has to cope with a null client.
        /// </summary>
        public PosGatewayInterfaceClient GetClient()
        {
            PosGatewayInterfaceClient client = null;
            try
            {
                string uri = configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_URI);
                if (!string.IsNullOrEmpty(uri))
                {
                    // Sets TLS 1.2 on the process-wide ServicePointManager before the endpoint is
                    // created, which also applies to every other ServicePointManager-based
                    // connection the process opens afterwards.
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                    HttpsTransportBindingElement httpsTransport = new HttpsTransportBindingElement();
                    // This adjustment is to allow messages larger than 65,536 bytes.
                    httpsTransport.MaxBufferSize = int.MaxValue;
                    httpsTransport.MaxReceivedMessageSize = int.MaxValue;

                    TextMessageEncodingBindingElement textBindingElement = new TextMessageEncodingBindingElement();
                    // The binding pairs SOAP 1.2 text encoding with the HTTPS transport; a
                    // CustomBinding requires the transport element to come last, which is why the
                    // text element is passed first.
                    textBindingElement.MessageVersion = MessageVersion.Soap12;

                    CustomBinding binding = new CustomBinding(textBindingElement, httpsTransport);
                    System.ServiceModel.EndpointAddress ea = new System.ServiceModel.EndpointAddress(uri);
                    client = new PosGatewayInterfaceClient(binding, ea);
                }
                else
                {
                    logger.Error("Heartland missing credentials necessary to connect to service");
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "An unhandled exception has occurred while Creating Heartland client");
            }
            return client;
        }

        /// <summary>
        /// Builds an HttpRequestMessage for the current route and lazily creates the shared
        /// HttpClient; it does not send anything. A malformed base URI throws before the try block
        /// and reaches the caller, while anything failing inside the try is logged and returns
        /// null, so the caller's SendAsync throws into its own catch. Example VECard call with
        /// action "/sales" and queryString {a:"1", b:"x y"} yields the base followed by
        /// "/sales?a=1&amp;b=x%20y".
        /// </summary>
        public HttpRequestMessage GetClientRequest(HttpMethod method, string action, Dictionary<string, string> queryString = null)
        {
            HttpRequestMessage request = null;
            Uri Uri;
            StringBuilder stringbuilder = new StringBuilder();

            // The routing flag decides which base URI, query handling and authorization header
            // every request gets. The TalveNo path ignores queryString completely; only the
            // VECard path appends it.
            if (!isVECard)
            {
                this.uri = configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_TALVENOURI);
                Uri = new Uri(this.uri + action);
            }
            else
            {
                this.uri = configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_URI);
                Dictionary<string, string> collection = new Dictionary<string, string>();
                if (queryString != null)
                {
                    // Concat onto an empty dictionary yields a copy of queryString; the
                    // enumeration order of that copy sets the order of the parameters in the URL.
                    collection = collection.Concat(queryString).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

                    bool bFirstParam = true;
                    foreach (KeyValuePair<string, string> kvp in collection)
                    {
                        // The first pair is prefixed with "?" and every later pair with "&", so
                        // two pairs give "?k1=v1&k2=v2" and a single pair gives "?k1=v1".
                        if (!bFirstParam)
                        {
                            stringbuilder.Append("&");
                        }
                        else
                        {
                            stringbuilder.Append("?");
                        }
                        // Both key and value are percent-escaped with Uri.EscapeDataString, so
                        // reserved characters such as "&", "=" or a space inside a value cannot
                        // split or break the parameter.
                        stringbuilder.AppendFormat("{0}={1}", Uri.EscapeDataString(kvp.Key), Uri.EscapeDataString(kvp.Value));
                        bFirstParam = false;
                    }
                    stringbuilder.ToString();
                }
                // With a null or empty queryString the builder is empty and the URI is just base
                // plus action. Base and action are joined as plain text, so any slash between them
                // is exactly what the setting and the action string contain.
                Uri = new Uri(this.uri + action + stringbuilder.ToString());
            }
            try
            {
                // Read on every call, including VECard calls, although only the default route
                // sends it.
                string talveNoKey = configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_TALVENOTOKEN);

                // The HttpClient is created once per instance; TLS 1.2, the one-minute DNS refresh
                // and gzip/deflate decompression are applied only on that first pass.
                if (client == null)
                {
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                    // Send new DNS query each minute.
                    System.Net.ServicePointManager.DnsRefreshTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;

                    // With automatic decompression, the response strings read later by the
                    // handlers are already inflated when the server compresses its replies.
                    client = new HttpClient(new HttpClientHandler
                    {
                        AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate
                    });
                }
                if (!this.uri.EndsWith("/"))
                {
                    this.uri = this.uri + "/";
                }
                request = new HttpRequestMessage(method, Uri);
                if (!isVECard)
                {
                    // The TalveNo key is sent unchanged as the Authorization value. VECard
                    // requests use the configured web token as a Bearer token instead.
                    request.Headers.Add("Authorization", talveNoKey);
                    // Only the default route asks explicitly for JSON; VECard requests carry no
                    // Accept header.
                    request.Headers.Add("Accept", "application/json");
                }
                else
                {
                    request.Headers.Add("Authorization", "Bearer " + webToken);
                }
                // Pooled connections to this endpoint are closed after one minute and reopened,
                // which lets the one-minute DNS refresh above take effect on a long-lived
                // HttpClient.
                System.Net.ServicePointManager.FindServicePoint(Uri).ConnectionLeaseTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;
            }
            catch (Exception e)
            {
                logger.Error(e, "An unhandled exception occurred while creating a request " + this.uri +  action);
            }

            return request;
        }

        // TalveNo 
        public void StoredValueAccountDetails(TransactionDto transaction)
        {
            // Balance inquiry on the default route: GETs migrate/account/{card number}, blocks on
            // the send and on the body read, and appends status code, reason and body length to
            // TransactionResult. On success the JSON from the first "{" onward fills
            // StoredValueInfo with account id, available balance and three attribute strings;
            // otherwise the same slice is read as a decline for logging. Both outcomes set Status
            // and save. An exception, including a body without "{" where Substring(-1) throws, is
            // only logged, leaving Status unchanged and nothing saved.
            try
            {
                string cardNumber = transaction.GetStoredValueCardNumber();
                //Quad  InterTrack
                if (cardNumber.Substring(0, 6) == QUADPREFIX)
                {
                    cardNumber = "quadbb~" + cardNumber.Substring(0, 15);
                }

                HttpRequestMessage request = GetClientRequest(method: HttpMethod.Get, action: "migrate/account/" + transaction.GetStoredValueCardNumber());
                var t = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                // Wait blocks the calling thread; a network failure surfaces as an
                // AggregateException wrapping the real error and is caught by the outer catch.
                t.Wait();
                var result = t.Result;
                var t2 = result.Content.ReadAsStringAsync();
                t2.Wait();
                // Only the body length is recorded here, for example "(200 OK) Length:312", while
                // the purchase, reload, promo and reversal calls append the whole body.
                transaction.TransactionResult += $"({(int)result.StatusCode} {result.ReasonPhrase}) Length:{t2.Result.Length}";
                if (result.IsSuccessStatusCode)
                {
                    // Slicing from the first "{" drops any text the server sends before the JSON
                    // object.
                    AccountDetailsDto accountDetails = JsonConvert.DeserializeObject<AccountDetailsDto>(t2.Result.Substring(t2.Result.IndexOf("{")));
                    transaction.StoredValueInfo = new AccountInfo()
                    {
                        AccountId = accountDetails.account_Id,
                        Balance = accountDetails.available_balance,
                        Attributes = new Dictionary<string, string>
                        {
                            { "Active", accountDetails.active.ToString() },
                            { "Points_Balance", accountDetails.points_balance.ToString() },
                            { "Current_Balance", accountDetails.current_balance.ToString() }
                        }
                    };
                    logger.Info($"TalveNo GetAccountInfo Success: AccountId: {accountDetails.account_Id} Balance: {accountDetails.available_balance} Active: {accountDetails.active.ToString()} Points Balance: {accountDetails.points_balance}");
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    transaction.SaveToDb();
                }
                else
                {
                    //Failed to get account
                    DeclinedResponseDto declined = JsonConvert.DeserializeObject<DeclinedResponseDto>(t2.Result.Substring(t2.Result.IndexOf("{")));
                    logger.Error($"TalveNo GetAccountInfo Error: ({result.StatusCode} {result.ReasonPhrase}) {declined.code}: {declined.message}");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    transaction.SaveToDb();
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "TalveNo an unhandled exception has occurred while attempting to GetAccountInfo on Transaction: " + transaction.TransactionId);
            }
        }

        // TalveNo- VECash
        public void StoredValueVECardAccountDetails(TransactionDto transaction)
        {
            // VECard balance: GETs accounts/{card}/balance/usd through the VECard route, so
            // isVECard must already be true from IsBarcodePayment. The response's status field
            // becomes Balance, the card number becomes AccountId and no attributes are set.
            // Logging, status handling and saving on failure mirror StoredValueAccountDetails.
            try
            {
                //Account Balance/usd
                HttpRequestMessage request = this.GetClientRequest(method: HttpMethod.Get, action: "/accounts/" + transaction.GetStoredValueCardNumber() + "/balance/usd");

                var t = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                t.Wait();
                var result = t.Result;
                var t2 = result.Content.ReadAsStringAsync();
                t2.Wait();
                transaction.TransactionResult += $"({(int)result.StatusCode} {result.ReasonPhrase}) Length:{t2.Result.Length}";
                if (result.IsSuccessStatusCode)
                {
                    // Unlike the default route, the success body is deserialized whole without
                    // slicing at the first "{", so leading text before the JSON makes
                    // deserialization throw into the catch.
                    VECashAccountDetailsDtoV1 accountDetails = JsonConvert.DeserializeObject<VECashAccountDetailsDtoV1>(t2.Result);
                    transaction.StoredValueInfo = new AccountInfo()
                    {
                        AccountId = transaction.GetStoredValueCardNumber(),
                        Balance = accountDetails.status,
                    };
                    logger.Info($"TalveNo GetAccountInfo Success: AccountId: {transaction.GetStoredValueCardNumber()} Balance: {accountDetails.status}");
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    transaction.SaveToDb();
                }
                else
                {
                    //Failed to get account
                    DeclinedResponseDto declined = JsonConvert.DeserializeObject<DeclinedResponseDto>(t2.Result.Substring(t2.Result.IndexOf("{")));
                    logger.Error($"TalveNo GetAccountInfo Error: ({result.StatusCode} {result.ReasonPhrase}) {declined.code}: {declined.message}");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    transaction.SaveToDb();
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "TalveNo an unhandled exception has occurred while attempting to GetAccountInfo on Transaction: " + transaction.TransactionId);
            }
        }

        /// <summary>
        /// Connectivity check against migrate/account/{card}: any completed HTTP response, whatever
        /// its status code, yields {"Pass":"Pass"}. Only an exception yields a single "False" entry
        /// with an error message. Status is not touched and nothing is saved.
        /// </summary>
        public Dictionary<string,string> StoredValueAccountDetailsNetwork(TransactionDto transaction)
        {
            Dictionary<string, string> results = new Dictionary<string, string>();
            try
            {
                HttpRequestMessage request = GetClientRequest(method: HttpMethod.Get, action: "migrate/account/" + transaction.GetStoredValueCardNumber());
                var t = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                t.Wait();
                var result = t.Result;
                var t2 = result.Content.ReadAsStringAsync();
                t2.Wait();
                transaction.TransactionResult += $"({(int)result.StatusCode} {result.ReasonPhrase}) Length:{t2.Result.Length}";
                results.Add("Pass", "Pass");
            }
            catch (Exception e)
            {
                // Task.Wait wraps failures in AggregateException, so the message comes from two
                // levels down when present, else one level down, else from the exception itself; a
                // three-level chain therefore reports its second inner exception.
                results.Add("False", (e.InnerException?.InnerException ?? e.InnerException ?? e).Message);
            }
            return results;
        }

        // TalveNo
        public void StoredValuePurchase(TransactionDto transaction)
        {
            // Posts a sale on the default route to migrate/purchase: one item per sale line,
            // TransactionId2 as external reference, the card as account_info for prefix cards or
            // as card_number otherwise, and a masked copy kept in TransactionData. On approval the
            // server's transaction id, account id, new balance and points go into the transaction
            // and both sales and transaction are saved. On decline Status becomes FAILURE and
            // InsufficientFunds is raised when the response text mentions it.
            try
            {
                HttpRequestMessage request = GetClientRequest(method: HttpMethod.Post, action: "migrate/purchase");
                // Each item's price is the net unit price Price - Discount + Fee. Tax sums that
                // net price times each of the four rates, rounded to two places away from zero,
                // and is not multiplied by quantity. Example: Price 20, Discount 0, Fee 0 with
                // rates 0.06 and 0.0125 gives 1.2 + 0.25 = 1.45; with all rates zero, tax is 0.
                ItemDto[] items = transaction.Sale.SaleItems.Select(x => new ItemDto
                {
                    barcode = x.ScannedBarcode,
                    price = x.Price - x.Discount + x.Fee,
                    deposit = x.Deposit,
                    description = x.ProductName,
                    tax = (x.TaxRate1 + x.TaxRate2 + x.TaxRate3 + x.TaxRate4 > 0 ? Math.Round((x.Price - x.Discount + x.Fee) * x.TaxRate1 + (x.Price - x.Discount + x.Fee) * x.TaxRate2 + (x.Price - x.Discount + x.Fee) * x.TaxRate3 + (x.Price - x.Discount + x.Fee) * x.TaxRate4, 2, MidpointRounding.AwayFromZero) : 0),
                    quantity = x.Quantity
                }).ToArray();

                // A TransactionId2 that is already set is kept, so a later call on the same
                // transaction sends the same external_reference_id; a new GUID is made only when
                // it is empty.
                if (string.IsNullOrEmpty(transaction.TransactionId2))
                {
                    transaction.TransactionId2 = Guid.NewGuid().ToString();
                }
                string cardNumber = transaction.GetStoredValueCardNumber();
                PurchaseDto purchase = new PurchaseDto
                {
                    device_serial_number = kioskName,
                    external_reference_id = transaction.TransactionId2,
                    items = items
                };
                //Quad  InterTrack
                if (cardNumber.Substring(0, 6) == QUADPREFIX)
                {
                    // Example: a 19-character number starting with the prefix is sent as "quadbb~"
                    // followed by its first 15 characters. A card number shorter than 6 characters
                    // makes the Substring above throw into the catch.
                    purchase.account_info = "quadbb~" + cardNumber.Substring(0, 15);
                }
                else
                {
                    purchase.card_number = cardNumber;
                }
                // StringContent takes the serialized string now, so masking card_number afterwards
                // changes only the copy stored in TransactionData, not the body being sent.
                request.Content = new StringContent(JsonConvert.SerializeObject(purchase), System.Text.Encoding.UTF8, "application/json");
                //Clear out sensitive data before saving to DB
                purchase.card_number = transaction.Barcode?.Length > 0 ? "**** BARCODE ****" : "**** CARD_SWIPE ****";
                transaction.TransactionData = JsonConvert.SerializeObject(purchase);

                //Send purchase to talveno using client
                var t = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                t.Wait();
                var result = t.Result;
                var t2 = result.Content.ReadAsStringAsync();
                t2.Wait();
                // The full response body is appended here, and the decline branch below searches
                // this accumulated text for "Insufficient Funds".
                transaction.TransactionResult += $"({(int)result.StatusCode} {result.ReasonPhrase}) {t2.Result}";
                if (result.IsSuccessStatusCode)
                {
                    //TalveNo approved the purchase
                    PurchaseResponseDto purchaseResponse = JsonConvert.DeserializeObject<PurchaseResponseDto>(t2.Result.Substring(t2.Result.IndexOf("{")));
                    // TransactionId is replaced with the server's transaction id;
                    // StoredValueReversal later sends TransactionId as the original external
                    // reference.
                    transaction.TransactionId = purchaseResponse.transaction_id.ToString();
                    transaction.StoredValueInfo = new AccountInfo()
                    {
                        AccountId = purchaseResponse.account_id,
                        Balance = purchaseResponse.new_available_balance,
                        Attributes = new Dictionary<string, string>
                        {
                            { "Points_Balance", purchaseResponse.new_points_balance.ToString() }
                        }
                    };
                    logger.Info($"StoredValuePurchase Success: AccountId: {purchaseResponse.account_id} New Available Balance: {purchaseResponse.new_available_balance}  New Points Balance: {purchaseResponse.new_points_balance}");
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    // Sales rows are written before the transaction row and only on approval; a
                    // declined purchase writes no sales.
                    transaction.SaveSalesToDB();
                    transaction.SaveToDb();
                }
                else
                {
                    //TalveNo declined the Purchase
                    DeclinedResponseDto declined = JsonConvert.DeserializeObject<DeclinedResponseDto>(t2.Result.Substring(t2.Result.IndexOf("{")));
                    logger.Error($"StoredValuePurchase Error: ({(int)result.StatusCode} {result.ReasonPhrase}) {declined.code}: {declined.message}");
                    // The search covers the whole TransactionResult, which also holds text
                    // appended by earlier attempts on the same transaction, not just this
                    // response.
                    if (transaction.TransactionResult.Contains("Insufficient Funds"))
                    {
                        transaction.InsufficientFunds = true;
                    }
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    transaction.SaveToDb();
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "StoredValuePurchase Error - An unhandled exception has occurred while attempting a Loyalty Purchase");
            }
        }

        // TalveNo with VECash
        public void StoredValueVECardPurchase(TransactionDto transaction)
        {
            // VECard sale posted to /sales through the VECard route, so isVECard must already be
            // true. The body carries TransactionId2 parsed as a GUID, the card token, the
            // configured NAME as equipmentId, the sale grand total and the transaction date. On
            // approval the transaction switches to the BADGE method with the returned token as
            // BadgeNum and GIFTBADGE as payment type before sales and transaction are saved.
            try
            {
                HttpRequestMessage request = GetClientRequest(method: HttpMethod.Post, action: "/sales");
                ItemDto[] items = transaction.Sale.SaleItems.Select(x => new ItemDto
                {
                    barcode = x.ScannedBarcode,
                    price = x.Price - x.Discount + x.Fee,
                    deposit = x.Deposit,
                    description = x.ProductName,
                    tax = (x.TaxRate1 + x.TaxRate2 + x.TaxRate3 + x.TaxRate4 > 0 ? Math.Round((x.Price - x.Discount + x.Fee) * x.TaxRate1 + (x.Price - x.Discount + x.Fee) * x.TaxRate2 + (x.Price - x.Discount + x.Fee) * x.TaxRate3 + (x.Price - x.Discount + x.Fee) * x.TaxRate4, 2, MidpointRounding.AwayFromZero) : 0),
                    quantity = x.Quantity
                }).ToArray();

                if (string.IsNullOrEmpty(transaction.TransactionId2))
                {
                    transaction.TransactionId2 = Guid.NewGuid().ToString();
                }
                // Guid.Parse throws when TransactionId2 already holds a non-GUID value, such as
                // the numeric timestamp CreditSale writes there; the catch then logs it and the
                // transaction is neither changed nor saved. In the date format, "T" and "Z" are
                // copied as literal characters and the value is not converted to UTC.
                PurchaseVECashDto purchase = new PurchaseVECashDto
                {
                    id = Guid.Parse(transaction.TransactionId2),
                    accountToken = transaction.GetStoredValueCardNumber(),
                    equipmentId = this.configurationService.GetValue(SettingNames.NAME),
                    saleType = "SALE",
                    totalAmount = transaction.Sale.GrandTotal,

                    transactionDate = transaction.TransactionDate.ToString("yyyy-MM-ddTHH:mm:ss.fffZ")

                };

                request.Content = new StringContent(JsonConvert.SerializeObject(purchase), System.Text.Encoding.UTF8, "application/json");
                // The VECard body holds a token rather than track data and is stored in
                // TransactionData exactly as sent.
                transaction.TransactionData = JsonConvert.SerializeObject(purchase);

                //Send purchase to talveno using client
                var t = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                t.Wait();
                var result = t.Result;
                var t2 = result.Content.ReadAsStringAsync();
                t2.Wait();
                transaction.TransactionResult += $"({(int)result.StatusCode} {result.ReasonPhrase}) {t2.Result}";
                if (result.IsSuccessStatusCode)
                {
                    //TalveNo approved the purchase
                    PurchaseResponseVECASHDto purchaseResponse = JsonConvert.DeserializeObject<PurchaseResponseVECASHDto>(t2.Result);
                    // The response id becomes TransactionId; the success body is parsed whole,
                    // without slicing at the first "{".
                    transaction.TransactionId = purchaseResponse.id.ToString();
                    transaction.TransactionMethod = TransactionMethod.BADGE;
                    transaction.BadgeNum = purchaseResponse.accountToken;
                    transaction.Sale.PaymentTypeId = PaymentTypes.GIFTBADGE;

                    // Only Balance is filled, converted with Convert.ToDecimal from
                    // currentBalance; AccountId and attributes stay unset.
                    transaction.StoredValueInfo = new AccountInfo()
                    {
                        Balance = Convert.ToDecimal(purchaseResponse.currentBalance),
                    };
                    logger.Info($"StoredValuePurchase Success: New Available Balance: {purchaseResponse.totalAmount}");
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    transaction.SaveSalesToDB();
                    transaction.SaveToDb();
                }
                else
                {
                    //TalveNo declined the Purchase
                    logger.Error("StoredVECASHCardPurchase Error: " + t2.Result);
                    // A VECard decline logs the raw body without parsing it, so InsufficientFunds
                    // is never set on this route.
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    transaction.SaveToDb();
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "StoredValuePurchase Error - An unhandled exception has occurred while attempting a Loyalty Purchase");
            }
        }

        /// <summary>
        /// Reload flow. When no dependent credit transaction exists yet and a swipe is CREDIT, a
        /// one-line credit sale for ReloadAmount is built, saved to obtain its Id, linked to the
        /// reload, and handed to creditHandlerService.SubmitTransaction. The reload request goes
        /// out only for cash or once that dependent transaction is SUCCESS; FAILURE fails the
        /// reload, and any other state leaves it unsent for a later call. An exception is only
        /// logged.
        /// </summary>
        public void StoredValueLoad(TransactionDto transaction)
        {
            try
            {
                if (transaction.ReloadAmount > 0)
                {
                    // A dependent credit transaction is built only on the first call; a later call
                    // for the same reload reuses the existing ReloadTransaction and only re-checks
                    // its Status.
                    if (transaction.ReloadTransaction == null)
                    {
                        // if there are Card Swipes linked to the Reload then its a Credit Card transaction
                        if (transaction.CardSwipes.Where(x => x.CardType == CardType.CREDIT).Any())
                        {
                            // The test above reads CardType as it stood before this call;
                            // classification here then settles CardType for the filter below that
                            // picks which swipes are copied into the credit sale.
                            transaction.CardSwipes.ForEach(x => GetCardDataType(x));
                            // Create a new Credit Card Transaction and attempt to process it before doing the Stored value reload
                            transaction.ReloadTransaction = new TransactionDto
                            {
                                CardSwipes = transaction.CardSwipes.Where(x => x.CardType == CardType.CREDIT).ToList(),
                                Status = CreditHandlerTransactionStatus.SUBMITTED,
                                TransactionMethod = TransactionMethod.CARD,
                                Sale = new Sale
                                {
                                    TransactionDate = DateTime.Now,
                                    PaymentTypeId = PaymentTypes.CREDITCARD,
                                    GrandTotal = transaction.ReloadAmount,
                                    SaleItems = new List<SaleItem>
                                {
                                    new SaleItem
                                    {
                                        Price = transaction.ReloadAmount,
                                        Quantity = 1,
                                        ProductName = "Heartland - Stored Value Reload",
                                        ProductCode = "StoredValueReload"
                                    }
                                }
                                },
                                TransactionType = TransactionType.AUTH_PURCHASE,
                                ReloadAmount = transaction.ReloadAmount,
                                Offline = transaction.Offline
                            };
                            // Saved before linking so that its database Id exists and can be
                            // stored in ReloadTransactionId.
                            transaction.ReloadTransaction.SaveToDb();
                            transaction.ReloadTransactionId = transaction.ReloadTransaction.Id;
                            // The reload now carries the credit sale's Sale object, so its own
                            // sale lines are replaced by the single reload item.
                            transaction.Sale = transaction.ReloadTransaction.Sale;
                            // Whatever SubmitTransaction does decides the dependent Status checked
                            // below; if it is still pending there, the reload is not sent in this
                            // call.
                            this.creditHandlerService.SubmitTransaction(transaction.ReloadTransaction);

                        }
                    }

                    // If Cash or Successful transaction then send Reload to Heartland, Failed then fail Reload, Null store reload for offline processing
                    bool sendReload = false;
                    // Created here and kept on the transaction, so a later call that finally sends
                    // the reload uses the same external_reference_id.
                    if (string.IsNullOrEmpty(transaction.TransactionId2))
                    {
                        transaction.TransactionId2 = Guid.NewGuid().ToString();
                    }
                    // card_number carries the real number into SendReload, which serializes it for
                    // the request before masking it for storage.
                    ReloadDto reload = new ReloadDto
                    {
                        card_number = transaction.GetStoredValueCardNumber(),
                        external_reference_id = transaction.TransactionId2,
                        amount = transaction.ReloadAmount,
                        device_serial_number = kioskName

                    };
                    // Decision: CASH sends at once with load_type "cash". Otherwise a dependent
                    // status of SUCCESS sends with "card", a missing or still pending dependent
                    // sends nothing, and FAILURE fails the reload. Example: ReloadAmount 25 paid
                    // by a declined credit swipe ends as FAILURE with the dependent transaction Id
                    // written into TransactionResult.
                    if (transaction.TransactionMethod == TransactionMethod.CASH)
                    {
                        reload.load_type = "cash";
                        sendReload = true;
                    }
                    else if (transaction.ReloadTransaction?.Status != CreditHandlerTransactionStatus.FAILURE)
                    {
                        reload.load_type = "card";
                        if (transaction.ReloadTransaction?.Status == CreditHandlerTransactionStatus.SUCCESS)
                        {
                            sendReload = true;
                            logger.Info($"Heartland Reload: ID:{transaction.Id} Dependent Credit Card Transaction has been approved ID:{transaction.ReloadTransactionId} Amount:{transaction.ReloadTransaction.ReloadAmount:c}");
                        }
                        else if (this.offlineCC)
                        {
                            // With offline credit sales enabled, the still-pending dependent
                            // credit transaction is flagged Offline in memory only; it is not
                            // saved here.
                            transaction.ReloadTransaction.Offline = true;
                        }
                    }
                    else
                    {
                        // The dependent Credit Card transaction failed so fail the reload
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        transaction.TransactionResult += $"Heartland Reload Failure: Dependent CreditSale transaction ID:({transaction.ReloadTransaction.Id}) failure";
                        transaction.SaveToDb();
                    }

                    if (sendReload)
                    {
                        SendReload(transaction, reload);
                    }
                }
                else
                {
                    // A zero or negative ReloadAmount ends here with FAILURE and no request.
                    logger.Error("StoredValueLoad Error - No Reload Amount specified");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    transaction.SaveToDb();
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "StoredValueLoad Error - An unhandled exception has occurred while trying to reload a stored value card");
            }
        }
        /// <summary>
        /// Posts the prepared ReloadDto to migrate/load on the current route. On success the
        /// account id, new balance and server transaction id are recorded, and SaveReloadToDB runs
        /// before SaveToDb; on decline the parsed code and message are logged and the reload fails.
        /// The caller's reload object is left masked after this call.
        /// </summary>
        public void SendReload(TransactionDto transaction, ReloadDto reload)
        {
            try
            {
                HttpRequestMessage request = GetClientRequest(method: HttpMethod.Post, action: "migrate/load");
                request.Content = new StringContent(JsonConvert.SerializeObject(reload), System.Text.Encoding.UTF8, "application/json");
                //Clear out sensitive data before saving to DB
                reload.card_number = transaction.Barcode?.Length > 0 ? "**** BARCODE ****" : "**** CARD_SWIPE ****";
                transaction.TransactionData = JsonConvert.SerializeObject(reload);

                var t = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                t.Wait();
                var result = t.Result;
                var t2 = result.Content.ReadAsStringAsync();
                t2.Wait();
                transaction.TransactionResult += $"({(int)result.StatusCode} {result.ReasonPhrase}) {t2.Result}";
                if (result.IsSuccessStatusCode)
                {
                    //Get JSON from Response and Deserialize
                    PurchaseResponseDto purchaseResponse = JsonConvert.DeserializeObject<PurchaseResponseDto>(t2.Result.Substring(t2.Result.IndexOf("{")));
                    logger.Info($"Heartland Reload Success: AccountId: {purchaseResponse.account_id} New Available Balance: {purchaseResponse.new_available_balance}  New Points Balance: {purchaseResponse.new_points_balance}");
                    transaction.StoredValueInfo = new AccountInfo()
                    {
                        AccountId = purchaseResponse.account_id,
                        Balance = purchaseResponse.new_available_balance,
                    };
                    // TransactionId takes the server id only after a successful load; a declined
                    // load keeps its previous value.
                    transaction.TransactionId = purchaseResponse.transaction_id.ToString();
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    transaction.SaveReloadToDB();
                    transaction.SaveToDb();
                }
                else
                {
                    //Reload Failed
                    DeclinedResponseDto declined = JsonConvert.DeserializeObject<DeclinedResponseDto>(t2.Result.Substring(t2.Result.IndexOf("{")));
                    logger.Error($"Heartland Reload Failure: ({(int)result.StatusCode} {result.ReasonPhrase})  {declined.code}: {declined.message}");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    transaction.SaveToDb();
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "An unhandled exception has occurred");
            }
        }

        /// <summary>
        /// Redeems a promo code through migrate/redeem/promotion; with an empty PromoCode nothing
        /// is sent, changed or saved. A barcode transaction sends the barcode as oan, otherwise the
        /// card number goes as card. Unlike most handlers here, an exception also marks the
        /// transaction FAILURE, appends an error note and saves it.
        /// </summary>
        public void StoredValueRedeemPromoCode(TransactionDto transaction)
        {
            try
            {
                // Send request to redeem a promo code and add value to the stored value card
                if (!String.IsNullOrEmpty(transaction.PromoCode))
                {
                    string response = string.Empty;
                    HttpRequestMessage request = GetClientRequest(method: HttpMethod.Post, action: "migrate/redeem/promotion");
                    RedeemPromoCodeDto promoRequest = new RedeemPromoCodeDto
                    {
                        promo_code = transaction.PromoCode,
                        card = String.IsNullOrEmpty(transaction.Barcode) ? transaction.GetStoredValueCardNumber() : null,
                        oan = !String.IsNullOrEmpty(transaction.Barcode) ? transaction.Barcode : null
                    };
                    // NullValueHandling.Ignore drops the unused field from the sent JSON. Example:
                    // Barcode "ABC" with PromoCode "P1" sends only promo_code and oan, with no
                    // card field.
                    request.Content = new StringContent(JsonConvert.SerializeObject(promoRequest, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }), System.Text.Encoding.UTF8, "application/json");

                    //Clear out sensitive data before saving to DB
                    promoRequest.card = "**** CARD_SWIPE ****";
                    // Both fields are masked in the stored copy whichever one was sent, so
                    // TransactionData always shows both placeholders and does not reveal which
                    // identifier was used.
                    promoRequest.oan = "**** BARCODE ****";
                    transaction.TransactionData = JsonConvert.SerializeObject(promoRequest);

                    var t = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                    t.Wait();
                    var result = t.Result;
                    var t2 = result.Content.ReadAsStringAsync();
                    t2.Wait();
                    transaction.TransactionResult += $"({(int)result.StatusCode} {result.ReasonPhrase}) {t2.Result}";
                    if (result.IsSuccessStatusCode)
                    {
                        // The success body is deserialized whole; only the decline body below is
                        // sliced from its first "{".
                        RedeemPromoCodeResponseDto redeemPromoCodeResponse = JsonConvert.DeserializeObject<RedeemPromoCodeResponseDto>(t2.Result);
                        logger.Info($"Heartland Reload Success: Redeemed Code: {redeemPromoCodeResponse.redeemed_code} Redeemed Credit: {redeemPromoCodeResponse.redeemed_credit} New Balance: {redeemPromoCodeResponse.new_balance}");
                        transaction.StoredValueInfo = new AccountInfo()
                        {
                            Balance = redeemPromoCodeResponse.new_balance,
                            Attributes = new Dictionary<string, string>
                            {
                                { "Redeemed_Credit", redeemPromoCodeResponse.redeemed_credit.ToString() }
                            }
                        };
                        transaction.TransactionId = redeemPromoCodeResponse.transaction_id.ToString();
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        transaction.SaveToDb();
                    }
                    else
                    {
                        //Failed to Redeem Promo Code
                        DeclinedResponseDto declined = JsonConvert.DeserializeObject<DeclinedResponseDto>(t2.Result.Substring(t2.Result.IndexOf("{")));
                        logger.Error($"StoredValueRedeemPromoCode Error: ({(int)result.StatusCode} {result.ReasonPhrase})  {declined.code}: {declined.message}");
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        transaction.SaveToDb();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "StoredValueRedeemPromoCode Error - An unhandled exception has occurred while trying to redeem a promo code");
                transaction.TransactionResult += $"Error - An unhandled exception has occurred while trying to redeem a promo code";
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                transaction.SaveToDb();
            }
        }

        /// <summary>
        /// Reverses an earlier default-route purchase through migrate/reversal; an empty
        /// TransactionId does nothing. TransactionId is sent as the original external reference and
        /// a fresh TransactionId2 is created for the reversal itself, so repeating the call sends a
        /// new reference each time. On success TransactionId is replaced by the reversal's id; an
        /// exception marks FAILURE and saves.
        /// </summary>
        public void StoredValueReversal(TransactionDto transaction)
        {
            try
            {
                if (!String.IsNullOrEmpty(transaction.TransactionId))
                {
                    HttpRequestMessage request = GetClientRequest(method: HttpMethod.Post, action: "migrate/reversal");
                    transaction.TransactionId2 = Guid.NewGuid().ToString();
                    ReversalDto reversal = new ReversalDto
                    {
                        external_reference_id = transaction.TransactionId2,
                        original_external_reference_id = transaction.TransactionId,
                        original_transaction_type = "purchase",
                        device_serial_number = kioskName
                    };
                    // One string serves as both the stored TransactionData and the request body,
                    // since the reversal carries no card data; NullValueHandling.Ignore drops null
                    // fields from both.
                    transaction.TransactionData = JsonConvert.SerializeObject(reversal, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                    request.Content = new StringContent(transaction.TransactionData, System.Text.Encoding.UTF8, "application/json");
                    var t = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                    t.Wait();
                    var result = t.Result;
                    var t2 = result.Content.ReadAsStringAsync();
                    t2.Wait();
                    transaction.TransactionResult += $"({(int)result.StatusCode} {result.ReasonPhrase}) {t2.Result}";
                    if (result.IsSuccessStatusCode)
                    {
                        // The success body is parsed whole, while the decline body is sliced from
                        // its first "{".
                        ReversalResponseDto r = JsonConvert.DeserializeObject<ReversalResponseDto>(t2.Result);
                        logger.Info($"Reversal Success: TXID: {r.transaction_id} Transaction Amount: {r.net_transaction_amount} New Balance: {r.new_available_balance}");
                        transaction.TransactionId = r.transaction_id.ToString();
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        transaction.SaveToDb();
                    }
                    else
                    {
                        //Failed to Reverse
                        DeclinedResponseDto declined = JsonConvert.DeserializeObject<DeclinedResponseDto>(t2.Result.Substring(t2.Result.IndexOf("{")));
                        logger.Error($"StoredValueReversal Error: ({(int)result.StatusCode} {result.ReasonPhrase})  {declined.code}: {declined.message}");
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        transaction.SaveToDb();
                    }

                }
            }
            catch (Exception e)
            {
                logger.Error(e, "StoredValueReversal Error - An unhandled exception has occurred");
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                transaction.SaveToDb();
            }
        }

        /// <summary>
        /// Makes no network call: when StoredValueInfo is set it copies the card number into Token,
        /// marks SUCCESS and saves; when StoredValueInfo is null the transaction is left untouched
        /// and unsaved. StoredValueInfo is filled by an earlier balance, purchase, reload or promo
        /// call on the same transaction.
        /// </summary>
        private void RegisterToken(TransactionDto transaction)
        {
            try
            {
                if (transaction.StoredValueInfo != null)
                {
                    logger.Info($"TalveNo Register Token: {transaction.Id} Success");
                    transaction.Token = transaction.GetStoredValueCardNumber();
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    transaction.SaveToDb();
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "TalveNo an unhandled exception has occurred while trying to RegisterToken on Transaction:" + transaction.TransactionId);
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                transaction.SaveToDb();
            }


        }

        /// <summary>
        /// Also local only: it needs both StoredValueInfo and Token, then marks SUCCESS and saves
        /// without clearing Token. With either one missing, nothing changes and nothing is saved.
        /// </summary>
        private void UnregisterToken(TransactionDto transaction)
        {
            try
            {
                if (transaction.StoredValueInfo != null && transaction.Token != null)
                {
                    logger.Info($"TalveNo Unregister Token: {transaction.Id} Success");
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    transaction.SaveToDb();
                }

            }
            catch (Exception e)
            {
                logger.Error(e, "TalveNo an unhandled exception has occurred while trying to Unregister token on Transaction:" + transaction.TransactionId);
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                transaction.SaveToDb();
            }
        }

        #endregion
        /// <summary>
        /// Wraps a transaction body in a Ver10 request whose header carries developer, version,
        /// device, license, site and user settings read on every call, then sends it synchronously
        /// with DoTransaction. Errors while building are logged and the send still goes ahead with
        /// what was built. The result is null when GetClient returned null, and exceptions from
        /// DoTransaction reach the caller.
        /// </summary>
        private PosResponse SendMessage(PosRequestVer10Transaction transaction, long clientTxnId = 0)
        {
            PosGatewayInterfaceClient client = null;
            PosRequest request = null;

            try
            {
                client = GetClient();

                // Create request
                request = new PosRequest();
                request.Ver10 = new PosRequestVer10();

                // Create request header and populate all the fields
                request.Ver10.Header = new PosRequestVer10Header();
                request.Ver10.Header.DeveloperID = this.configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_DEVELOPERID);
                request.Ver10.Header.VersionNbr = this.configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_VERSIONNBR);
                // DeviceId, LicenseId and SiteId fall back to 0 when their settings are absent;
                // the string settings have no default here.
                request.Ver10.Header.DeviceId = this.configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_DEVICEID, 0);
                request.Ver10.Header.LicenseId = this.configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_LICENSEID, 0);
                request.Ver10.Header.Password = this.configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_PASSWORD);
                request.Ver10.Header.UserName = this.configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_USERNAME);
                request.Ver10.Header.SiteId = this.configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_SITEID, 0);
                // A non-zero id is written together with its Specified flag so the serializer
                // includes it; zero leaves ClientTxnId out. CreditAuth and CreditSale pass their
                // timestamp, while verify, batch, reversal, batch close and credential tests pass
                // nothing.
                if (clientTxnId != 0)
                {
                    request.Ver10.Header.ClientTxnId = clientTxnId;
                    request.Ver10.Header.ClientTxnIdSpecified = true;
                }
                request.Ver10.Transaction = transaction;

                HeartlandExtensions.ToXml(request);
            }
            catch (Exception e)
            {
                logger.Error(e, "An unhandled exception has occurred");
            }

            return client?.DoTransaction(request);
        }

        /// <summary>
        /// Verifies a card without charging: classifies swipes, takes the first CREDIT swipe and
        /// sends its encrypted track 2 as a CreditAccountVerify. GatewayRspCode 0 means SUCCESS and
        /// any other code FAILURE; unlike CreditSale, the transaction-level response code is not
        /// checked. With no CREDIT swipe nothing is sent, changed or saved.
        /// </summary>
        public void CreditAccountVerify(TransactionDto transaction)
        {
            try
            {
                logger.Info($"Credit Account Verify: Transaction: {transaction.Id} Attempt: {transaction.NumberOfAttempts}");
                transaction.CardSwipes.ForEach(x => GetCardDataType(x));
                // FirstOrDefault takes the first CREDIT swipe in list order; later credit swipes
                // are ignored.
                var cardData = transaction.CardSwipes.Where(x => x.CardType == CardType.CREDIT).FirstOrDefault();
                if (cardData != null)
                {
                    PosRequestVer10Transaction posRequestVer10Transaction = new PosRequestVer10Transaction();
                    posRequestVer10Transaction.ItemElementName = ItemChoiceType1.CreditAccountVerify;

                    PosCreditAccountVerifyReqType posCreditAccountVerifyReqType = new PosCreditAccountVerifyReqType();
                    posCreditAccountVerifyReqType.Block1 = new CreditAccountVerifyBlock1Type();
                    posCreditAccountVerifyReqType.Block1.CardData = new CardDataType();
                    posCreditAccountVerifyReqType.Block1.CardData.EncryptionData = SetEncryptionData(cardData);

                    CardDataTypeTrackData trackData = new CardDataTypeTrackData();
                    trackData.Value = cardData.Track2;
                    // Contactless reads are labelled NFC and all others as magnetic swipe;
                    // methodSpecified must be true or the serializer omits method.
                    trackData.method = cardData.Contactless ? CardDataTypeTrackDataMethod.NFC : CardDataTypeTrackDataMethod.SwipedByMSR;
                    trackData.methodSpecified = true;
                    posCreditAccountVerifyReqType.Block1.CardData.Item = trackData;

                    posRequestVer10Transaction.Item = posCreditAccountVerifyReqType;
                    transaction.TransactionData = posRequestVer10Transaction.ToXml();
                    PosResponse posResponse = SendMessage(posRequestVer10Transaction);
                    transaction.TransactionResult += posResponse.ToXml();

                    // A null response throws here or just above into the catch, which logs without
                    // setting Status or saving.
                    if (posResponse.Ver10.Header.GatewayRspCode != 0)
                    {
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        logger.Info($"Credit Account Verify: Transaction - Error: {transaction.Id} {posResponse.Ver10.Header.GatewayRspCode}-{posResponse.Ver10.Header.GatewayRspMsg}");
                    }
                    else
                    {
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    }
                    // GatewayTxnId is recorded for both outcomes, so a failed verify still keeps
                    // the gateway's id.
                    transaction.TransactionId = posResponse.Ver10.Header.GatewayTxnId.ToString();
                    transaction.SaveToDb();
                    logger.Info($"Heartland CreditAccountVerify ResponseMessage: {posResponse.Ver10.Header.GatewayRspCode}-{posResponse.Ver10.Header.GatewayRspMsg}");
                }
            }
            catch (Exception e)
            {
                logger.Error(e, $"Heartland Error: an unhandled exception has occurred while trying to CreditAccountVerify on Transaction:{transaction.Id}");
            }
        }

        /// <summary>
        /// Builds the encryption block for track 2 data. The configured version chooses which key
        /// value is attached: "02" takes the card's KeyTransmissionBlock and "03" its
        /// KeySerialNumber, each only when non-empty. Any other version, or a missing key value,
        /// leaves both KTB and KSN unset.
        /// </summary>
        private EncryptionDataType SetEncryptionData(CardData cardData)
        {
            EncryptionDataType encryptionData = new EncryptionDataType();
            encryptionData.Version = this.configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_ENCRYPTIONVERSIONTYPE);
            encryptionData.EncryptedTrackNumber = "2"; //Only Track 2 is ever sent

            // Set the key based on the Decrypter type because TDES does not contain a KTB
            if (encryptionData.Version == "02" && !string.IsNullOrEmpty(cardData.KeyTransmissionBlock))
            {
                encryptionData.KTB = cardData.KeyTransmissionBlock;
            }
            else if (encryptionData.Version == "03" && !string.IsNullOrEmpty(cardData.KeySerialNumber))
            {
                encryptionData.KSN = cardData.KeySerialNumber;
            }
            return encryptionData;
        }

        // Submit a CreditAuth and save the GatewayTxnId to identify it
        public void CreditAuth(TransactionDto transaction)
        {
            // Authorizes the grand total without capture. GatewayRspCode 0 sets OPENAUTH, the
            // status BatchTransactions later adds to a batch, while any other code sets FAILURE.
            // TransactionId takes the GatewayTxnId in both cases. The catch saves the transaction
            // with whatever Status it had at that point.
            try
            {
                logger.Info($"Credit Auth: Transaction: {transaction.Id} Attempt: {transaction.NumberOfAttempts}");
                transaction.CardSwipes.ForEach(x => GetCardDataType(x));
                var cardData = transaction.CardSwipes.Where(x => x.CardType == CardType.CREDIT).FirstOrDefault();
                if (cardData != null)
                {
                    PosRequestVer10Transaction posRequestVer10Transaction = new PosRequestVer10Transaction();
                    posRequestVer10Transaction.ItemElementName = ItemChoiceType1.CreditAuth;

                    PosCreditAuthReqType posCreditAuthReqType = new PosCreditAuthReqType();
                    posCreditAuthReqType.Block1 = new CreditAuthReqBlock1Type();
                    posCreditAuthReqType.Block1.CardData = new CardDataType();
                    posCreditAuthReqType.Block1.CardData.EncryptionData = SetEncryptionData(cardData);

                    CardDataTypeTrackData trackData = new CardDataTypeTrackData();
                    trackData.Value = cardData.Track2;
                    trackData.method = cardData.Contactless ? CardDataTypeTrackDataMethod.NFC : CardDataTypeTrackDataMethod.SwipedByMSR;
                    trackData.methodSpecified = true;
                    posCreditAuthReqType.Block1.CardData.Item = trackData;

                    posCreditAuthReqType.Block1.Amt = transaction.GetGrandTotal();

                    posRequestVer10Transaction.Item = posCreditAuthReqType;

                    transaction.TransactionData = posRequestVer10Transaction.ToXml();
                    transaction.TransactionId2 = transaction.GenerateTimestamp().ToString(); // Setting TransactionId2 to a Timestamp so we can find the transaction after the fact if it fails or causes an ID 10
                    // The same timestamp string is stored in TransactionId2 and sent as
                    // ClientTxnId, so the two can be matched later.
                    PosResponse posResponse = SendMessage(posRequestVer10Transaction, Int64.Parse(transaction.TransactionId2));
                    transaction.TransactionResult += posResponse.ToXml();

                    if (posResponse.Ver10.Header.GatewayRspCode != 0)
                    {
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        logger.Info($"Heartland CreditAuth: Transaction - Error: {transaction.Id} {posResponse.Ver10.Header.GatewayRspCode}-{posResponse.Ver10.Header.GatewayRspMsg}");
                    }
                    else
                    {
                        transaction.Status = CreditHandlerTransactionStatus.OPENAUTH;
                        // An item of another type makes this cast throw InvalidCastException,
                        // which the catch logs before saving.
                        AuthRspStatusType responseData = (AuthRspStatusType)posResponse.Ver10.Transaction.Item;
                        logger.Info($"Heartland CreditAuth - Success: {transaction.Id} Transaction Response: {responseData.RspText} {responseData.CardType} {responseData.AuthCode} GatewayTxnId: {posResponse.Ver10.Header.GatewayTxnId}");
                    }
                    transaction.TransactionId = posResponse.Ver10.Header.GatewayTxnId.ToString();

                    // SaveSalesToDB runs for both outcomes here, whereas CreditSale writes sales
                    // only on approval.
                    transaction.SaveSalesToDB();
                    transaction.SaveToDb();
                }
            }
            catch (Exception e)
            {
                logger.Error(e, $"Heartland Error: an unhandled exception has occurred while trying to CreditAuth on Transaction:{transaction.Id}");
                transaction.SaveToDb();
            }
        }

        /// <summary>
        /// Adds every OPENAUTH transaction in the list to the open gateway batch, one request each.
        /// ToList copies the filtered set first, so Status changes made by BatchTransaction do not
        /// alter which items are visited. BatchTransaction catches its own errors, so one failure
        /// does not stop the rest; an empty list, or one with no OPENAUTH entries, sends nothing.
        /// </summary>
        public void BatchTransactions(List<TransactionDto> transactions)
        {
            try
            {
                // Find all Transactions with an open auth and add it to an open batch
                transactions.Where(x => x.Status == CreditHandlerTransactionStatus.OPENAUTH).ToList().ForEach(x => BatchTransaction(x));

            }
            catch (Exception e)
            {
                logger.Error(e, "Heartland - BatchTransactions - An unhandled exception has occurred");

            }
        }

        /// <summary>
        /// Adds one authorized transaction to the batch, using its TransactionId, where CreditAuth
        /// stored the GatewayTxnId, as the gateway id. If TransactionId is not numeric the error is
        /// logged and the request still goes out with GatewayTxnId 0. GatewayRspCode 0 sets SUCCESS
        /// and any other code FAILURE, then the transaction is saved; an exception is logged and
        /// nothing is saved.
        /// </summary>
        public void BatchTransaction(TransactionDto transaction)
        {
            try
            {
                logger.Error("Heartland AddToBatch attempting to add Sale TransactionId: " + transaction.Sale?.TransactionId + " to a new/existing batch");
                PosRequestVer10Transaction posRequestVer10Transaction = new PosRequestVer10Transaction();
                posRequestVer10Transaction.ItemElementName = ItemChoiceType1.CreditAddToBatch;

                PosCreditAddToBatchReqType posCreditAddToBatchReqType = new PosCreditAddToBatchReqType();

                // Load the GatewayTxnId from the TransactionId
                long gatewayTxnId = 0;
                // Example: TransactionId "123456789" parses to 123456789, while "" or "abc" fails
                // and leaves the gateway id at 0.
                if (Int64.TryParse(transaction.TransactionId, out gatewayTxnId))
                {
                    posCreditAddToBatchReqType.GatewayTxnId = gatewayTxnId;
                }
                else
                {
                    logger.Error("Heartland AddToBatch Error: Unable to parse GatewayTxnId from Transaction: " + transaction?.TransactionId);
                }

                posRequestVer10Transaction.Item = posCreditAddToBatchReqType;
                transaction.TransactionData = posRequestVer10Transaction.ToXml();

                PosResponse posResponse = SendMessage(posRequestVer10Transaction);
                transaction.TransactionResult += posResponse.ToXml();

                if (posResponse.Ver10.Header.GatewayRspCode != 0)
                {
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    logger.Info($"Heartland AddToBatch: Transaction - Error: {transaction.TransactionId} {posResponse.Ver10.Header.GatewayRspCode}-{posResponse.Ver10.Header.GatewayRspMsg}");
                }
                else
                {
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    logger.Info($"Heartland AddToBatch Success: {transaction.TransactionId} {posResponse.Ver10.Header.GatewayRspCode}-{posResponse.Ver10.Header.GatewayRspMsg} BatchId: {posResponse.Ver10.Header.BatchId}");
                }
                transaction.SaveToDb();
            }
            catch (Exception e)
            {
                logger.Error(e, "Heartland an unhandled exception has occurred while trying to GetCardInfo on Transaction:" + transaction.TransactionId);
            }


        }

        /// <summary>
        /// Reverses a credit transaction by sending its numeric TransactionId as ClientTxnId
        /// together with the grand total. Success needs GatewayRspCode 0 and a transaction response
        /// code of "00"; everything else is FAILURE. In both cases the message goes to
        /// creditHandlerService.ReverseTransaction before saving. A non-numeric TransactionId sets
        /// FAILURE and returns without sending, notifying or saving.
        /// </summary>
        public void CreditReversal(TransactionDto transaction)
        {
            try
            {
                logger.Info("Heartland CreditReversal attempting to reverse TransactionId: " + transaction.TransactionId + " to a new/existing batch");
                PosRequestVer10Transaction posRequestVer10Transaction = new PosRequestVer10Transaction();
                posRequestVer10Transaction.ItemElementName = ItemChoiceType1.CreditReversal;
                PosCreditReversalReqType posCreditReversalReqType = new PosCreditReversalReqType();

                // Load the ClientTxnId from the TransactionId
                long gatewayTxnId = 0;
                if (Int64.TryParse(transaction.TransactionId, out gatewayTxnId))
                {
                    // Block1 exists only on this branch; the failing branch returns before Amt is
                    // assigned below, which would otherwise need a Block1 to write into.
                    posCreditReversalReqType.Block1 = new CreditReversalReqBlock1Type();
                    // To reverse the CreditAuth there is no GatewayTxnId so we set the ClientTxnId and perform the reversal with the ClientTxnId
                    posCreditReversalReqType.Block1.ClientTxnId = gatewayTxnId;
                    posCreditReversalReqType.Block1.ClientTxnIdSpecified = true;
                }
                else
                {
                    logger.Error("Heartland CreditReversal Error: Unable to parse GatewayTxnId from Sale TransactionId: " + transaction.Sale?.TransactionId);
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    return;
                }

                posCreditReversalReqType.Block1.Amt = transaction.GetGrandTotal();

                posRequestVer10Transaction.Item = posCreditReversalReqType;
                transaction.TransactionData = posRequestVer10Transaction.ToXml();

                PosResponse posResponse = SendMessage(posRequestVer10Transaction);
                transaction.TransactionResult += posResponse.ToXml();
                string creditReversalMessage = string.Empty;
                if (posResponse != null && posResponse.Ver10?.Header?.GatewayRspCode == 0 && posResponse != null)
                {
                    // The item is cast to AuthRspStatusType for its RspCode, and "00" is the only
                    // code treated as approved.
                    if (posResponse.Ver10?.Transaction?.Item != null && ((AuthRspStatusType)posResponse?.Ver10?.Transaction?.Item).RspCode == "00")
                    {
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        creditReversalMessage = $"Heartland CreditReversal: Transaction - Success: {transaction.TransactionId} GatewayTxnId: {posResponse.Ver10.Header.GatewayTxnId}";
                        logger.Info(creditReversalMessage);
                    }
                    else
                    {
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        creditReversalMessage = $"Heartland CreditReversal: Transaction - Error: {transaction.TransactionId} {posResponse.Ver10.Header.GatewayRspCode}-{posResponse.Ver10.Header.GatewayRspMsg}";
                        logger.Error(creditReversalMessage);
                    }
                }
                else
                {
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditReversalMessage = $"Heartland CreditReversal: Transaction - Error: {transaction.TransactionId} {posResponse.Ver10.Header.GatewayRspCode}-{posResponse.Ver10.Header.GatewayRspMsg}";
                    logger.Error(creditReversalMessage);
                }
                // ReverseTransaction receives the message after both success and failure, but not
                // after the early parse failure or an exception.
                creditHandlerService.ReverseTransaction(creditReversalMessage);
                transaction.SaveToDb();
            }
            catch (Exception e)
            {
                logger.Error(e, "Heartland an unhandled exception has occurred while trying submit a Credit Reversal on Transaction:" + transaction.TransactionId);
            }
        }

        // Close the open batch on the gateway and log the response
        public bool BatchClose()
        {
            // Closes the gateway's open batch and records the attempt as a new CLOSEBATCH
            // transaction holding the request and response XML. It returns true for GatewayRspCode
            // 0, where batch details are logged, and for code 5; any other code or an exception
            // returns false. The record is saved for every gateway code, while an exception before
            // that point leaves nothing saved.
            bool batchClosed = false;
            try
            {
                PosRequestVer10Transaction posRequestVer10Transaction = new PosRequestVer10Transaction();
                posRequestVer10Transaction.ItemElementName = ItemChoiceType1.BatchClose;
                // For this request type the item is the plain string "BatchClose" rather than a
                // request object; the credential tests use the same pattern.
                posRequestVer10Transaction.Item = "BatchClose";
                PosResponse posResponse = SendMessage(posRequestVer10Transaction);
                TransactionDto transaction = new TransactionDto
                {
                    TransactionData = posRequestVer10Transaction.ToXml(),
                    TransactionResult = posResponse.ToXml(),
                    TransactionMethod = TransactionMethod.CARD,
                    TransactionType = TransactionType.CLOSEBATCH
                };
                transaction.TransactionResult += posResponse.ToXml();

                if (posResponse.Ver10.Header.GatewayRspCode == 0)
                {
                    // On success the item is cast to PosBatchCloseRspType for batch id, sequence
                    // number and total amount.
                    PosBatchCloseRspType responseData = (PosBatchCloseRspType)posResponse.Ver10.Transaction.Item;
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    transaction.TransactionId = posResponse.Ver10.Header.GatewayTxnId.ToString();
                    logger.Info($"Heartland BatchClose: Success: GatewayTxnId: {posResponse.Ver10.Header.GatewayTxnId} BatchId: {responseData.BatchId} - {responseData.BatchSeqNbr} TotalAmt: {responseData.TotalAmt}");
                    batchClosed = true;
                }
                else if (posResponse.Ver10.Header.GatewayRspCode == 5) //There are no Open batches on the gateway
                {
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    transaction.TransactionId = posResponse.Ver10.Header.GatewayTxnId.ToString();
                    logger.Info($"Heartland BatchClose: No Open Batches to close: GatewayTxnId: {posResponse.Ver10.Header.GatewayTxnId}");
                    batchClosed = true;
                }
                else
                {
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    logger.Error($"Heartland BatchClose: Error: {posResponse.Ver10.Header.GatewayRspCode}-{posResponse.Ver10.Header.GatewayRspMsg} GatewayTxnId: {posResponse.Ver10.Header.GatewayTxnId} BatchId: {posResponse.Ver10.Header.BatchId}");
                }
                transaction.SaveToDb();
            }
            catch (Exception e)
            {
                logger.Error(e, "Heartland an unhandled exception has occurred while trying to BatchClose");

            }
            return batchClosed;
        }
        // Submit a CreditSale and save the GatewayTxnId to identify it
        public void CreditSale(TransactionDto transaction)
        {
            // Charges the grand total to the first CREDIT swipe. It reads CardType without
            // classifying swipes itself, so they must already have gone through GetCardDataType,
            // as ProcessTransaction does for AUTH_PURCHASE; with no CREDIT swipe nothing happens.
            // EMV tag data and fallback conditions are added when present. Approval needs
            // GatewayRspCode 0 and response code "00", after which the auth code and card type are
            // stored as AuthorizationCode.
            try
            {
                logger.Info($"Credit Sale: Transaction: {transaction.TransactionId} Attempt: {transaction.NumberOfAttempts}");
                var cardData = transaction.CardSwipes.Where(x => x.CardType == CardType.CREDIT).FirstOrDefault();
                if (cardData != null)
                {
                    PosRequestVer10Transaction posRequestVer10Transaction = new PosRequestVer10Transaction();
                    posRequestVer10Transaction.ItemElementName = ItemChoiceType1.CreditSale;

                    PosCreditSaleReqType posCreditSaleReqType = new PosCreditSaleReqType();

                    posCreditSaleReqType.Block1 = new CreditSaleReqBlock1Type();
                    posCreditSaleReqType.Block1.CardData = new CardDataType();
                    posCreditSaleReqType.Block1.CardData.EncryptionData = SetEncryptionData(cardData);

                    // Chip reads send their EMV tags as TagData marked with chip as source; reads
                    // without tags send no TagData.
                    if (!string.IsNullOrEmpty(cardData.EmvTags))
                    {
                        posCreditSaleReqType.Block1.TagData = new TagDataType();
                        posCreditSaleReqType.Block1.TagData.TagValues = new TagDataTypeTagValues();
                        posCreditSaleReqType.Block1.TagData.TagValues.source = TagDataTypeTagValuesSource.chip;
                        posCreditSaleReqType.Block1.TagData.TagValues.Value = cardData.EmvTags;
                    }
                    // Any fallback status other than None reports a failed chip read:
                    // CHIP_FAILED_PREV_SUCCESS by default, replaced by CHIP_FAILED_PREV_FAILED for
                    // MagFallbackFailure. EMVChipConditionSpecified makes the serializer include
                    // the value.
                    if (cardData.Fallback != FallBackStatus.None)
                    {
                        posCreditSaleReqType.Block1.EMVData = new EMVDataType();
                        posCreditSaleReqType.Block1.EMVData.EMVChipCondition = emvChipConditionType.CHIP_FAILED_PREV_SUCCESS;
                        if (cardData.Fallback == FallBackStatus.MagFallbackFailure)
                        {
                            posCreditSaleReqType.Block1.EMVData.EMVChipCondition = emvChipConditionType.CHIP_FAILED_PREV_FAILED;

                        }
                        posCreditSaleReqType.Block1.EMVData.EMVChipConditionSpecified = true;
                    }
                    CardDataTypeTrackData trackData = new CardDataTypeTrackData();
                    trackData.Value = cardData.Track2;
                    trackData.method = cardData.Contactless ? CardDataTypeTrackDataMethod.NFC : CardDataTypeTrackDataMethod.SwipedByMSR;
                    trackData.methodSpecified = true;
                    posCreditSaleReqType.Block1.CardData.Item = trackData;

                    posCreditSaleReqType.Block1.Amt = transaction.GetGrandTotal();


                    posRequestVer10Transaction.Item = posCreditSaleReqType;

                    transaction.TransactionData = posRequestVer10Transaction.ToXml();
                    transaction.TransactionId2 = transaction.GenerateTimestamp().ToString(); // Setting TransactionId2 to a Timestamp so we can find the transaction after the fact if it fails or causes an ID 10
                    PosResponse posResponse = SendMessage(posRequestVer10Transaction, Int64.Parse(transaction.TransactionId2));
                    transaction.TransactionResult += posResponse.ToXml();
                    // TransactionId becomes the GatewayTxnId before the outcome is decided, or
                    // null when Ver10 or Header is missing.
                    transaction.TransactionId = posResponse?.Ver10?.Header?.GatewayTxnId.ToString();

                    // The null-conditional chain makes a missing Ver10 or Header compare as not
                    // equal to 0, so such a response falls into the FAILURE branch.
                    if (posResponse?.Ver10?.Header?.GatewayRspCode == 0 && posResponse != null)
                    {
                        if (posResponse?.Ver10?.Transaction?.Item != null && ((AuthRspStatusType)posResponse?.Ver10?.Transaction?.Item).RspCode == "00")
                        {
                            transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                            if (transaction.ReloadAmount == 0) // Only save to Sales if reloadAmount is 0 which means a normal credit Sale
                            {
                                transaction.SaveSalesToDB();
                            }

                            AuthRspStatusType responseData = (AuthRspStatusType)posResponse.Ver10.Transaction.Item;
                            // Example: AuthCode "A1B2C3" with CardType "X" is stored as "A1B2C3
                            // (X)".
                            transaction.AuthorizationCode = responseData.AuthCode + " (" + responseData.CardType + ")";
                            logger.Info("Credit Sale: Transaction - Success: " + transaction.TransactionId + " Transaction Response: " + responseData.RspText + " " + responseData.CardType + " " + responseData.AuthCode);
                        }
                        else
                        {
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            logger.Info($"Credit Sale: Transaction - Error: {transaction.Id} {transaction.TransactionId} Gateway Response {posResponse?.Ver10?.Header?.GatewayRspCode}-{(posResponse != null ? posResponse?.Ver10?.Header?.GatewayRspMsg : null)}");
                        }
                    }
                    else
                    {
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        logger.Info($"Credit Sale: Transaction - Error: {transaction.Id} {transaction.TransactionId} Gateway Response {posResponse?.Ver10?.Header?.GatewayRspCode}-{(posResponse != null ? posResponse?.Ver10?.Header?.GatewayRspMsg : null)}");
                    }
                    transaction.SaveToDb();
                }
            }
            catch (Exception e)
            {

                logger.Error(e, "Heartland Error: an unhandled exception has occurred while attempting a CreditSale on Transaction:" + transaction.TransactionId);

            }
        } 

        // Send a TestCredentials request and log the response
        public void TestCredentials()
        {
            // Sends a TestCredentials request and logs the gateway code and message. There is no
            // try block, so a send exception, or a null response when no client could be built,
            // makes this method throw to its caller.
            PosResponse posResponse = SendMessage(new PosRequestVer10Transaction
            {
                Item = "TestCredentials",
                ItemElementName = ItemChoiceType1.TestCredentials
            });

            logger.Info($"Heartland TestCredentials ResponseMessage: {posResponse.Ver10.Header.GatewayRspCode}-{posResponse.Ver10.Header.GatewayRspMsg}");
        }

        /// <summary>
        /// Reports credential health as a dictionary: {"Pass":"Pass"} when the TestCredentials send
        /// finishes without an exception, whatever the gateway answers, or a single "False" entry
        /// holding the first inner exception's message, or the exception's own message, when it
        /// throws.
        /// </summary>
        public Dictionary<string, string> TestHeartlandCredentials()
        {
            Dictionary<string, string> results = new Dictionary<string, string>();
            try
            {
                SendMessage(new PosRequestVer10Transaction
                {
                    Item = "TestCredentials",
                    ItemElementName = ItemChoiceType1.TestCredentials
                });

                HttpClient newTalveNoClient = new HttpClient();

                results.Add("Pass", "Pass");
            }
            catch (Exception e)
            {
                results.Add("False", (e.InnerException ?? e).Message);
            }
            return results;
        }

        // TalveNo - Credit Card & Stored value Barcode Card payment handlers

        // Determine if the Barcode can be processed by this Credit Handler and returns True/False
        public bool IsBarcodePayment(string barcode)
        {
            // Decides whether a scanned barcode is a stored-value payment and, as a side effect,
            // sets isVECard for the following REST calls. A barcode starting with the configured
            // prefix, with the configured length or any length when that setting is 0, is a
            // VECard; otherwise exactly 14 characters is accepted for the default route. Example
            // with prefix "77" and length 10: "7712345678" is a VECard. Null, empty and other
            // lengths return false.
            bool bBarcodePayment = false;
            // Reset first, so a rejected or default-route barcode never leaves an earlier VECard
            // result in place.
            isVECard = false;
            if (!String.IsNullOrEmpty(barcode))
            {
                //Check for prefix and length for VECARD

                string prefix = configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_PREFIX);
                int length = configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_LENGTH, 0);
                // Only the last four characters are logged: "12345678901234" becomes "****1234",
                // and a shorter code such as "12" becomes "****12" because Math.Max clamps the
                // start index to 0.
                string maskedBarcode = "****" + barcode.Substring(Math.Max(0, barcode.Length - 4));
                // A prefix match with the wrong length falls through to the 14-character test, so
                // it can still be accepted for the default route with isVECard false. An empty
                // prefix setting turns VECard detection off.
                if (!string.IsNullOrEmpty(prefix) && barcode.StartsWith(prefix) && (length.Equals(0) || barcode.Length.Equals(length)))
                {
                    logger.Info($"IsBarcodePayment = True " + maskedBarcode + " is detected with prefix for VECARD");
                    bBarcodePayment = true;
                    isVECard = true;
                }
                else if (barcode.Length == 14)
                {
                    logger.Info($"IsBarcodePayment = True " + maskedBarcode + " is correct length for TalveNo");
                    //The QUAD Account Number are all the same length and have no predefined pre-fix in use
                    bBarcodePayment = true;
                }
                else
                {
                    logger.Warn($"GetStoredValueCardNumber Barcode detected {maskedBarcode} is not the correct length {barcode.Length}");
                }
            }
            return bBarcodePayment;
        }

        // Determines if this handler can work with barcodes
        public bool HasBarcodePayment()
        {
            // Constant; whether a particular barcode is accepted is decided by IsBarcodePayment.
            return true;
        }

        // Gets the Card Type Credit or StoredValue
        public void GetCardDataType(CardData cardData)
        {
            // Sets CardType on one swipe from its masked track 2: the first character is skipped
            // and the next six are compared as exact text with the prefix list, a match giving SV
            // and anything else CREDIT. The "6277**" entry matches only literal asterisks, with no
            // wildcard logic. An empty masked track leaves CardType unchanged and logs an error.
            // Example: ";123456..." yields "123456", not listed, so CREDIT; a one-character track
            // yields "" and also becomes CREDIT.
            try
            {
                // Setting the CardType - This is important for identifying an account for charging to
                List<string> storedValuePrefixes = new List<string> { "627722", "627700", "6277**", QUADPREFIX };
                if (!string.IsNullOrEmpty(cardData.Track2Masked))
                {
                    if (storedValuePrefixes.Contains(new string(cardData.Track2Masked.Substring(1).Take(6).ToArray())))
                    {
                        cardData.CardType = CardType.SV;
                    }
                    else
                    {
                        cardData.CardType = CardType.CREDIT;
                    }
                }
                else
                {
                    logger.Error("Heartland Attempt to get Card Type failed for Card Swipe - No valid payment information entered");
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "An unhandled exception has occurred while deterimining Card Type");
            }
        }

        /// <summary>
        /// Entry point for each transaction: it counts an attempt, reads the card number and the
        /// VECard prefix and length settings, and dispatches on TransactionType. Stored-value
        /// purchases go to the VECard handler only when both prefix and length match, while balance
        /// inquiries test the prefix alone. The handlers take their base URI and authorization from
        /// isVECard, set by IsBarcodePayment, not from these checks. Unknown types fail and are
        /// saved.
        /// </summary>
        public void ProcessTransaction(TransactionDto transaction)
        {
            //Track Transaction Attempts
            transaction.NewAttempt();

            //Get CardNumber from TrackData or Barcode
            string cardNumber = transaction.GetStoredValueCardNumber();

            string prefix = configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_PREFIX);
            int length = configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_LENGTH, 0);

            switch (transaction.TransactionType)
            {
                case TransactionType.AUTH_PURCHASE:
                    transaction.CardSwipes.ForEach(x => GetCardDataType(x));
                    // Swipes are classified before this test and before CreditSale, which picks
                    // its CREDIT swipe by CardType without classifying it.
                    if (transaction.IsStoredValue())
                    {
                        // Determine if it's a VECASH Card or a KC2 card
                        if (!string.IsNullOrEmpty(prefix) && cardNumber.StartsWith(prefix))
                        {
                            // Example with prefix "77" and length 10: a 10-character card starting
                            // "77" goes to StoredValueVECardPurchase and a 12-character one to
                            // StoredValuePurchase; a length setting of 0 accepts any length.
                            if (length.Equals(0) || cardNumber.Length.Equals(length))
                            {
                                StoredValueVECardPurchase(transaction);
                            }
                            else
                            {
                                StoredValuePurchase(transaction);
                            }
                        }
                        else
                        {
                            StoredValuePurchase(transaction);
                        }
                    }
                    else
                    {
                        // A positive grand total is charged with CreditSale; a zero or negative
                        // total skips the gateway and is marked SUCCESS locally, with the current
                        // Unix time in seconds as TransactionId.
                        if (transaction.GetGrandTotal() > 0)
                        {
                            CreditSale(transaction);
                        }
                        else
                        {
                            // This is to mark a zero amount transaction as successful, like a reload reversal that doesn't reverse the full amount don't process it just mark successful for the Open transaction reseting
                            transaction.TransactionId = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString();
                            transaction.TransactionResult = "SUCCESS - Zero amount transaction " + transaction.TransactionId;
                            transaction.Status = CreditHandlerTransactionStatus.SUCCESS;

                            // As in CreditSale, sales rows are written only when ReloadAmount is
                            // 0.
                            if (transaction.ReloadAmount == 0) // Only save to Sales if reloadAmount is 0 which means a normal credit Sale
                            {
                                transaction.SaveSalesToDB();
                            }
                            transaction.SaveToDb();
                        }
                    }

                    break;
                // Balance checks classify no swipes and skip the length test, so any card number
                // starting with the prefix takes the VECard balance call.
                case TransactionType.BALANCE_INQUIRY:
                    // Determine if it's a VECASH Card or a KC2 card
                    if (!string.IsNullOrEmpty(prefix) && cardNumber.StartsWith(prefix))
                    {
                        StoredValueVECardAccountDetails(transaction);
                    }
                    else
                    {
                        StoredValueAccountDetails(transaction);
                    }
                    break;
                // Reload, promo and token types go straight to their handlers without
                // classification here; StoredValueLoad classifies swipes itself when it builds a
                // dependent credit sale.
                case TransactionType.RELOAD:
                    StoredValueLoad(transaction);
                    break;
                case TransactionType.REDEEM_PROMO_CODE:
                    StoredValueRedeemPromoCode(transaction);
                    break;
                case TransactionType.REGISTER_TOKEN:
                    RegisterToken(transaction);
                    break;
                case TransactionType.UNREGISTER_TOKEN:
                    UnregisterToken(transaction);
                    break;
                case TransactionType.REVERSAL:
                    // As for purchases, swipes are classified before the stored-value test picks
                    // between the stored-value and credit reversal.
                    transaction.CardSwipes.ForEach(x => GetCardDataType(x));
                    // Stored Value Reversal, Credit or Debit reversal includes Debit and Credit Sales
                    if (transaction.IsStoredValue())
                    {
                        StoredValueReversal(transaction);
                    }
                    else
                    {
                        CreditReversal(transaction);
                    }

                    break;
                default:
                    logger.Error("Heartland - Transaction Type: " + transaction.TransactionType.ToString() + " - is unknown");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    transaction.SaveToDb();
                    break;
            }

            // Set Credit Sales to SUBMITTED after processing the transactions so their status can be managed
            // by other commands like CreditVerify etc. Before submitting Credit Sales will go to OPENAUTH or FAILURE
            if (transaction.Status == CreditHandlerTransactionStatus.PROCESSING)
            {
                // Handlers that set SUCCESS, FAILURE or OPENAUTH are left alone; only a
                // transaction still PROCESSING after its handler is moved on and saved again.
                transaction.Status = CreditHandlerTransactionStatus.SUBMITTED;
                transaction.SaveToDb();
            }
        }

        //TalveNo capabilities for supported/available features

        // TalveNo does support Promotional Codes but they are redeemed only via Stored Value Account/Card not with a CreditCard/BarCode
        // PromoCodes are only supported via the Redeem Event and cannot be applied via the Transaction unless the transaction will result in an Account creation
        public bool HasPromotionCodes()
        {
            // Constant; redemption itself goes through the REDEEM_PROMO_CODE case of
            // ProcessTransaction.
            return true;
        }

        public bool HasFingerprint()
        {
            return true; // Heartland/TalveNo supports fingerprints
        }

        // TalveNo does support Offline Credit Card sales
        // TalveNo also supported Offline StoredValue sales, but this is not supported at this time.
        // Offline Sales of Credit Cards and StoredValue Card sales will be submitted to TalveNo after the transaction is approved
        public bool HasOfflineCC()
        {
            // Constant true, independent of the offline setting held in offlineCC, which only
            // StoredValueLoad reads.
            return true;
        }

        // TalveNo does support Near Field Communication(Payment at the screen by the card reader
        public bool HasNFC()
        {
            return true;
        }

        // TalveNo does not manage card transactions via the device
        public bool DeviceDriven()
        {
            return false;
        }

        // TalveNo User Account Management not provided
        public bool HasAccountManagement()
        {
            // Depends on isVECard, so the answer follows the last IsBarcodePayment call: false
            // after a VECard barcode, true otherwise, including before any barcode has been
            // checked.
            if (isVECard)
            {
                return false;
            }
            return true;
        }
    }
}
