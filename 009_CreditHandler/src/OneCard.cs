/*
 * Sends each vending transaction either to a stored-value web service over HTTP or to the
 * Heartland client. ProcessTransaction first has heartland classify every card swipe, then routes
 * the transaction: stored-value purchases go to Purchase, balance inquiries to Inquiry, card sales
 * and reversals to heartland, and zero totals are approved locally. Purchase and Inquiry follow
 * the same three-call sequence: get a session id (cached for up to 60 minutes after a login), get
 * a OneCardTransID from the pre-init endpoint, then post the process request. All HTTP calls block
 * on their tasks and share one lazily created HttpClient, which GetClientRequest builds. Most
 * outcomes set Status and call SaveToDb on the transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using DeviceService.Devices;
using DatabaseService;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using ConfigurationService;
using System.Net;

namespace CreditHandler
{
    /// <summary>
    /// OneCard Stored Value Processing
    /// </summary>
    public class OneCard : iCreditHandlerClient
    {
        /// <summary>
        /// Assigned by the constructor; the methods of this class never read it.
        /// </summary>
        private iCreditHandlerService creditHandlerService;
        private iConfigurationService configurationService;
        /// <summary>
        /// Classifies card swipes and handles every non-stored-value sale and reversal for this
        /// client.
        /// </summary>
        private Heartland heartland;
        private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Null until the first GetClientRequest call creates it, so every SendAsync below must
        /// come after at least one GetClientRequest call.
        /// </summary>
        private HttpClient client;
        /// <summary>
        /// Used twice: sent to the login as ExpiredInMinutes, and added to the current time to set
        /// the local cache expiry.
        /// </summary>
        private const int sessionIdTimeoutMinutes = 60;
        /// <summary>
        /// Only matters once cachedSessionId is set; before that, the empty-id check alone forces a
        /// login.
        /// </summary>
        private DateTime sessionIdExpiration = DateTime.Now;
        /// <summary>
        /// Holds the last session id read from a successful login, or null.
        /// </summary>
        private string cachedSessionId;
        public string StoredValueName { get; private set; }

        /// <summary>
        /// Only stores the dependencies; no network or configuration work happens until a
        /// transaction is processed.
        /// </summary>
        public OneCard(iCreditHandlerService creditHandlerService, Heartland heartland, iConfigurationService configurationService)
        {            
            this.heartland = heartland;
            this.configurationService = configurationService;
            StoredValueName = "OneCard";
            this.creditHandlerService = creditHandlerService;
        }

        public void BatchTransactions(List<TransactionDto> transactions)
        {
           
        }

        public bool IsBarcodePayment(string barcode)
        {
            return false;
        }

        public bool HasBarcodePayment()
        {
            return false;
        }
        /// <summary>
        /// Nothing is returned, so heartland can only record its result on the passed cardData
        /// object.
        /// </summary>
        public void GetCardDataType(CardData cardData)
        {
            heartland.GetCardDataType(cardData);
        }
        public void ProcessTransaction(TransactionDto transaction)
        {            
            // Called before dispatch, whatever the transaction type.
            transaction.NewAttempt();
            switch (transaction.TransactionType)
            {
                case TransactionType.AUTH_PURCHASE:
                    // Runs before IsStoredValue, so that check sees each swipe after heartland has
                    // classified it.
                    transaction.CardSwipes.ForEach(x => ResolvePurchaseCardType(x));

                    if (transaction.IsStoredValue())
                    {                        
                        Purchase(transaction);
                    }
                    else if (transaction.GetGrandTotal() > 0)
                    {
                        // Any transaction that is not stored value and has a positive grand total
                        // is charged as a card sale through heartland.
                        heartland.CreditSale(transaction);
                    }
                    else
                    {
                        // A zero total (or negative) needs no processor call; the id is the
                        // current Unix time in whole seconds.
                        transaction.TransactionId = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString();
                        transaction.TransactionResult = "SUCCESS - Zero amount transaction " + transaction.TransactionId;
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        // Sales rows are written only when there is no reload amount, but the
                        // transaction record itself is saved on this path in every case.
                        if (transaction.ReloadAmount == 0M)
                        {
                            transaction.SaveSalesToDB();
                        }
                        transaction.SaveToDb();
                    }
                    break;
                case TransactionType.BALANCE_INQUIRY:
                    Inquiry(transaction);
                    break;
                case TransactionType.REVERSAL:

                    // Reversals are classified the same way as purchases, so the stored-value
                    // check below uses resolved card types.
                    transaction.CardSwipes.ForEach(x => ResolveReversalCardType(x));

                    // Stored-value reversals are rejected and saved as failures; only card
                    // reversals go on to heartland.
                    if (transaction.IsStoredValue())
                    {
                        logger.Error($"OneCard - Transaction Type: {transaction.TransactionType.ToString()} - is not supported for OneCard");
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        transaction.SaveToDb();
                    }
                    else
                    {
                        heartland.CreditReversal(transaction);
                    }
                    break;
                // Any other transaction type fails immediately and is saved without contacting a
                // processor.
                default:
                    logger.Error($"OneCard - Transaction Type: {transaction.TransactionType.ToString()} - is unknown");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    transaction.SaveToDb();
                    break;
            }
        }

        /// <summary>
        /// Builds a request for the configured base URL plus the action path and returns null if
        /// anything throws, such as an invalid URL. Callers assign Content straight onto the
        /// result, so a null surfaces as an exception inside their own try blocks.
        /// </summary>
        public HttpRequestMessage GetClientRequest(HttpMethod method, string action)
        {
            HttpRequestMessage result = null;
            string requestUri = configurationService.GetValue(SettingNames.CREDITHANDLER_ONECARD_URL);
            try
            {
                // On first use the shared client is created, and process-wide ServicePointManager
                // settings are changed: TLS 1.2 only and a one-minute DNS refresh.
                if (client == null)
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    ServicePointManager.DnsRefreshTimeout = (int)TimeSpan.FromMinutes(1.0).TotalMilliseconds;
                    client = new HttpClient(new HttpClientHandler()
                    {
                        AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate)
                    });
                }
                if (!requestUri.EndsWith("/"))
                {
                    requestUri += "/";
                }
                Uri uri = new Uri(requestUri + action);
                result = new HttpRequestMessage(method, uri);
                // Every request carries the configured DevKey header and asks for a JSON response.
                result.Headers.Add("DevKey", configurationService.GetValue(SettingNames.CREDITHANDLER_ONECARD_DEVKEY));
                result.Headers.Add("Accept", "application/json");
                // Limits each pooled connection to a one-minute life, so new connections are
                // opened regularly and pick up the one-minute DNS refresh set above.
                ServicePoint servicePoint = ServicePointManager.FindServicePoint(uri);
                servicePoint.ConnectionLeaseTimeout = (int)TimeSpan.FromMinutes(1.0).TotalMilliseconds;
            }
            catch (Exception exception)
            {
                logger.Error(exception, "An unhandled exception occurred while creating a UsConnect request for " + requestUri + " on action:" + action);
            }
            return result;
        }

        /// <summary>
        /// Returns the cached session id while it is unexpired, otherwise logs in and caches the
        /// new id. It returns null on a non-success status or any exception, and Purchase and
        /// Inquiry treat null or empty as a failure.
        /// </summary>
        public string GetSessionId()
        {
            string result = null;
            try
            {
                // For example, a login at 10:00 sets expiry to 11:00; a call at 10:59 reuses the
                // id, and a call at 11:01 logs in again.
                if (string.IsNullOrEmpty(this.cachedSessionId) || this.sessionIdExpiration < DateTime.Now)
                {
                    // This call also makes sure client exists before the SendAsync below.
                    HttpRequestMessage requestMessage = GetClientRequest(HttpMethod.Post, "operator/login");
                    LoginDTO loginDto = new LoginDTO()
                    {
                        OperatorID = configurationService.GetValue(SettingNames.CREDITHANDLER_ONECARD_OPERATORID),
                        OriginID = configurationService.GetValue(SettingNames.CREDITHANDLER_ONECARD_ORIGINID, 0),
                        PIN = configurationService.GetValue(SettingNames.CREDITHANDLER_ONECARD_PIN),
                        TerminalID = configurationService.GetValue(SettingNames.CREDITHANDLER_ONECARD_TERMINALID),
                        TerminalType = 51,
                        ExpiredInMinutes = OneCard.sessionIdTimeoutMinutes,
                    };
                    // The login DTO is sent as a UTF-8 JSON body without custom serializer
                    // settings, unlike the pre-init and process calls.
                    requestMessage.Content = new StringContent(JsonConvert.SerializeObject(loginDto), Encoding.UTF8, "application/json");
                    Task<HttpResponseMessage> syncResponse = this.client.SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead);
                    // Blocks until the response is fully read; a failed send throws from Wait and
                    // is caught below.
                    syncResponse.Wait();
                    HttpResponseMessage msg = syncResponse.Result;
                    if (msg.IsSuccessStatusCode)
                    {
                        Task<string> msgContentTask = msg.Content.ReadAsStringAsync();
                        msgContentTask.Wait();

                        JObject response = JObject.Parse(msgContentTask.Result);

                        // The id comes from the "Result" property of the body; if it is absent,
                        // both result and the cache become null, so the next call logs in again
                        // despite the extended expiry.
                        this.cachedSessionId = result = (string)response["Result"];
                        this.sessionIdExpiration = DateTime.Now.AddMinutes(OneCard.sessionIdTimeoutMinutes);
                    }
                }
                else
                {
                    result = this.cachedSessionId;
                }
            }
            catch (Exception exception)
            {
                // On failure the old cached id and expiry stay as they were, and null is returned.
                logger.Error(exception, "An unhandled exception occurred while attempting to login to OneCard");
               
            }
            return result;
        }

        /// <summary>
        /// Charges Sale.GrandTotal to the stored-value account read from the first stored-value
        /// swipe. It needs a session id, a non-empty masked Track2 and a pre-init id, in that
        /// order; each missing piece leads to a logged FAILURE that is saved.
        /// </summary>
        public void Purchase(TransactionDto transaction)
        {

            try
            {
                string sessionId = this.GetSessionId();
                if (!string.IsNullOrEmpty(sessionId))
                {
                    // At least one swipe must have been classified as STORED_VALUE; only the first
                    // such swipe is used.
                    if (transaction.CardSwipes != null && transaction.CardSwipes.Where(x => x.CardType == CardType.STORED_VALUE).Any())
                    {
                        string track2 = transaction.CardSwipes.Where(x => x.CardType == CardType.STORED_VALUE).FirstOrDefault().Track2Masked;
                        if (!string.IsNullOrEmpty(track2))
                        {

                            // Pre-init returns the OneCardTransID that the process request below
                            // must echo back.
                            HttpRequestMessage requestMessage = GetClientRequest(HttpMethod.Post, "transactions/preinit");
                            PreInitDTO preInitDto = new PreInitDTO()
                            {
                                SessionID = sessionId,
                                TranDateTime = DateTime.Now,

                            };

                            // Shared by the pre-init and process bodies, so TranDateTime is sent
                            // as local time like "2024-05-01 13:45:10" with no time zone.
                            var settings = new JsonSerializerSettings
                            {
                                DateFormatString = "yyyy-MM-dd HH:mm:ss"
                            };

                            string preInitjsonString = JsonConvert.SerializeObject(preInitDto, settings);
                            requestMessage.Content = new StringContent(preInitjsonString, Encoding.UTF8, "application/json");
                            Task<HttpResponseMessage> syncResponse = this.client.SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead);
                            syncResponse.Wait();
                            HttpResponseMessage msg = syncResponse.Result;
                            string OneCardTransID = null;
                            if (msg.IsSuccessStatusCode)
                            {
                                Task<string> msgContentTask = msg.Content.ReadAsStringAsync();
                                msgContentTask.Wait();

                                JObject response = JObject.Parse(msgContentTask.Result);

                                // If the body has no OneCardTransID property, the cast yields null
                                // and the empty check below treats it as a failure.
                                OneCardTransID = (string)response["OneCardTransID"];

                                if (!string.IsNullOrEmpty(OneCardTransID))
                                {


                                    requestMessage = GetClientRequest(HttpMethod.Post, "transactions/onecard/vendmoney/process");
                                    // The masked Track2 is sent as AccountID, and Amount is taken
                                    // from Sale.GrandTotal rather than from GetGrandTotal.
                                    VendMoneyDTO vendMoneyDto = new VendMoneyDTO()
                                    {
                                        SessionID = sessionId,
                                        CustomerNumber = 0,
                                        AccountID = track2,
                                        AccountType = 10,//OneCard
                                        TranType = ((int)TranType.SALE).ToString(),
                                        ProcessingType = "OneCardOnly",
                                        OneCardTransID = OneCardTransID,
                                        BillType = 0,
                                        Amount = transaction.Sale.GrandTotal,
                                        Units = 0,
                                        UnitMode = false,
                                        TranDateTime = DateTime.Now,
                                        IsAsync = false,
                                        CardEntry = 2, // 1-CardReader or 2-Manual
                                    };
                                    string purchaseString = JsonConvert.SerializeObject(vendMoneyDto, settings);
                                    // The request JSON is stored on the transaction before
                                    // sending, so it is available even when the call fails.
                                    transaction.TransactionData = purchaseString;
                                    requestMessage.Content = new StringContent(purchaseString, Encoding.UTF8, "application/json");
                                    Task<HttpResponseMessage> purchaseResponseResult = this.client.SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead);
                                    purchaseResponseResult.Wait();
                                    HttpResponseMessage purchaseReponseMsg = purchaseResponseResult.Result;
                                    // Appends the status code, reason and the response's string
                                    // form to any text already in TransactionResult.
                                    transaction.TransactionResult += $"({purchaseResponseResult.Result.StatusCode} {purchaseResponseResult.Result.ReasonPhrase})  {purchaseResponseResult.Result} ";
                                    if (purchaseReponseMsg.IsSuccessStatusCode)
                                    {
                                        Task<string> purchaseReponseMsgContentTask = purchaseReponseMsg.Content.ReadAsStringAsync();
                                        purchaseReponseMsgContentTask.Wait();
                                        // A body that deserializes to null, or that lacks a Result
                                        // object, falls into the failure branch below.
                                        var responseData = JsonConvert.DeserializeObject<ResponseDTO>(purchaseReponseMsgContentTask.Result);
                                        if (responseData?.Result != null)
                                        {
                                            // The raw response body is appended after the status
                                            // line for the record.
                                            transaction.TransactionResult += purchaseReponseMsgContentTask.Result;
                                            // HTTP success alone is not enough; the service's
                                            // TransactionPass flag decides the outcome.
                                            if (responseData.Result.TransactionPass)
                                            {
                                                // The stored transaction id comes from the process
                                                // response, and the recorded balance is
                                                // BalancePlusCredit.
                                                transaction.TransactionId = responseData.OneCardTransID;
                                                transaction.StoredValueInfo = new AccountInfo
                                                {
                                                    AccountId = responseData.StandardAccountID,
                                                    Balance = responseData.Result.BalancePlusCredit,
                                                    Attributes = new Dictionary<string, string>()
                                                };
                                                logger.Info($"StoredValuePurchase Success: AccountId: {responseData.StandardAccountID}" +
                                                    $" New Available Balance: {responseData.Result.BalancePlusCredit.ToString("c")}" +
                                                    $"  New Balance: {responseData.Result.BalanceNoCredit.ToString("c")}");
                                                transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                                                // Sales rows are written only on success; SaveToDb
                                                // below runs for both pass and fail.
                                                transaction.SaveSalesToDB();

                                            }
                                            else
                                            {
                                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                            }
                                            transaction.SaveToDb();
                                        }
                                        else
                                        {
                                            // Reached when the response body has no Result object.
                                            logger.Error("OneCard - VendMoney VendMoney TransactionPass = false");
                                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                            transaction.SaveToDb();
                                        }

                                    }
                                    else
                                    {
                                        // Reached when the process call returns a non-success HTTP
                                        // status.
                                        logger.Error("OneCard - VendMoney PreInit Failure: OneCardTransId is empty");
                                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                        transaction.SaveToDb();
                                    }

                                }
                                else
                                {
                                    // Reached when pre-init succeeded but returned an empty or
                                    // missing OneCardTransID.
                                    logger.Error("OneCard - VendMoney PreInit Failure: OneCardTransId is empty");
                                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                    transaction.SaveToDb();
                                }

                            }
                            else
                            {
                                // Reached when the pre-init call returns a non-success HTTP
                                // status.
                                logger.Error("OneCard - VendMoney PreInit Failure: Unable to get OneCardTransId");
                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                transaction.SaveToDb();
                            }
                        }
                        else
                        {
                            logger.Error("OneCard - VendMoney Failure: Missing or invalid StoredValue Track2");
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            transaction.SaveToDb();
                        }
                    }
                    else
                    {
                        logger.Error("OneCard - VendMoney Failure: Missing or invalid StoredValue CardSwipe");
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        transaction.SaveToDb();
                    }
                }
                else
                {
                    logger.Error("OneCard - VendMoney Failure: Missing or invalid SessionId");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    transaction.SaveToDb();
                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged here; Status is not set and the transaction is not
                // saved on this path.
                logger.Error(e, $"StoredValuePurchase Error - An unhandled exception has occurred while attempting a Loyalty Purchase");
            }
        }

        /// <summary>
        /// Follows the same session, pre-init and process sequence as Purchase, but posts to the
        /// inquiry endpoint and never writes sales rows. On success it records the account id and
        /// the BalancePlusCredit balance in StoredValueInfo.
        /// </summary>
        public void Inquiry(TransactionDto transaction)
        {
            try
            {
                string sessionId = this.GetSessionId();
                if (!string.IsNullOrEmpty(sessionId))
                {
                    // As in Purchase, only the first swipe classified as STORED_VALUE supplies the
                    // account.
                    if (transaction.CardSwipes != null && transaction.CardSwipes.Where(x => x.CardType == CardType.STORED_VALUE).Any())
                    {
                        string track2 = transaction.CardSwipes.Where(x => x.CardType == CardType.STORED_VALUE).FirstOrDefault().Track2Masked;
                        if (!string.IsNullOrEmpty(track2))
                        {

                            HttpRequestMessage requestMessage = GetClientRequest(HttpMethod.Post, "transactions/preinit");
                            PreInitDTO preInitDto = new PreInitDTO()
                            {
                                SessionID = sessionId,
                                TranDateTime = DateTime.Now,

                            };

                            var settings = new JsonSerializerSettings
                            {
                                DateFormatString = "yyyy-MM-dd HH:mm:ss"
                            };

                            string preInitjsonString = JsonConvert.SerializeObject(preInitDto, settings);
                            requestMessage.Content = new StringContent(preInitjsonString, Encoding.UTF8, "application/json");
                            // Blocks on the pre-init call; any exception from Wait goes to the
                            // outer catch.
                            Task<HttpResponseMessage> syncResponse = this.client.SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead);
                            syncResponse.Wait();
                            HttpResponseMessage msg = syncResponse.Result;
                            string OneCardTransID = null;
                            if (msg.IsSuccessStatusCode) {
                                Task<string> msgContentTask = msg.Content.ReadAsStringAsync();
                                msgContentTask.Wait();

                                JObject response = JObject.Parse(msgContentTask.Result);

                                OneCardTransID = (string)response["OneCardTransID"];

                                if (!string.IsNullOrEmpty(OneCardTransID))
                                {


                                    requestMessage = GetClientRequest(HttpMethod.Post, "transactions/onecard/inquiry/process");
                                    InquiryDTO inquiryDto = new InquiryDTO()
                                    {
                                        SessionID = sessionId,
                                        CustomerNumber = 0,
                                        AccountID = track2,
                                        AccountType = 10,//OneCard
                                        TranType = ((int)TranType.INQUIRY).ToString(),                                        
                                        BillType = 0,
                                        Amount = 0.1M, //Fake Amount                                            
                                        TranDateTime = DateTime.Now,
                                        SpField = 11, //Return Status Image + Message
                                        IsAsync = false,
                                        OneCardTransID = OneCardTransID,
                                        ReturnPicture = false,
                                        CardEntry = 2, // 1-CardReader or 2-Manual                                        
                                    };
                                    // Uses the same date format settings as pre-init; the
                                    // serialized request is kept on the transaction.
                                    string inquiryjsonString = JsonConvert.SerializeObject(inquiryDto, settings);
                                    transaction.TransactionData = inquiryjsonString;
                                    requestMessage.Content = new StringContent(inquiryjsonString, Encoding.UTF8, "application/json");
                                    Task<HttpResponseMessage> inquiryResponseResult = this.client.SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead);
                                    inquiryResponseResult.Wait();
                                    HttpResponseMessage inquiryReponseMsg = inquiryResponseResult.Result;
                                    // Appends the status line and response text to whatever
                                    // TransactionResult already holds.
                                    transaction.TransactionResult += $"({inquiryResponseResult.Result.StatusCode} {inquiryResponseResult.Result.ReasonPhrase}) {inquiryResponseResult.Result} ";
                                    if (inquiryReponseMsg.IsSuccessStatusCode)
                                    {
                                        Task<string> inquiryReponseMsgContentTask = inquiryReponseMsg.Content.ReadAsStringAsync();
                                        inquiryReponseMsgContentTask.Wait();
                                        var responseData = JsonConvert.DeserializeObject<ResponseDTO>(inquiryReponseMsgContentTask.Result);
                                        if (responseData?.Result != null)
                                        {
                                            transaction.TransactionResult += inquiryReponseMsgContentTask.Result;
                                            // The service's TransactionPass flag, not the HTTP
                                            // status, decides the outcome.
                                            if (responseData.Result.TransactionPass)
                                            {
                                                transaction.TransactionId = responseData.OneCardTransID;
                                                transaction.StoredValueInfo = new AccountInfo
                                                {
                                                    AccountId = responseData.StandardAccountID,
                                                    Balance = responseData.Result.BalancePlusCredit,
                                                    Attributes = new Dictionary<string, string>()
                                                };
                                                logger.Info($"StoredValueInquiry Success: AccountId: {responseData.StandardAccountID}" +
                                                    $" New Available Balance: {responseData.Result.BalancePlusCredit.ToString("c")}" +
                                                    $"  New Balance: {responseData.Result.BalanceNoCredit.ToString("c")}");
                                                // Unlike Purchase, success saves only the
                                                // transaction record, with no sales rows.
                                                transaction.Status = CreditHandlerTransactionStatus.SUCCESS;

                                            }
                                            else
                                            {
                                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                            }
                                            transaction.SaveToDb();
                                        }
                                        else
                                        {
                                            // Reached when the body has no Result object.
                                            logger.Error("OneCard - Inquiry Failure");
                                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                            transaction.SaveToDb();
                                        }

                                    }
                                    else
                                    {
                                        // Reached when the inquiry call returns a non-success HTTP
                                        // status.
                                        logger.Error("OneCard - Inquiry PreInit Failure: OneCardTransId is empty");
                                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                        transaction.SaveToDb();
                                    }

                                }
                                else
                                {
                                    // Reached when pre-init returned no OneCardTransID.
                                    logger.Error("OneCard - Inquiry PreInit Failure: OneCardTransId is empty");
                                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                    transaction.SaveToDb();
                                }

                            }
                            else
                            {
                                // Reached when pre-init returns a non-success HTTP status.
                                logger.Error("OneCard - Inquiry PreInit Failure: Unable to get OneCardTransId");
                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                transaction.SaveToDb();
                            }
                        }
                        else
                        {
                            logger.Error("OneCard - Inquiry Failure: Missing or invalid StoredValue Track2");
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            transaction.SaveToDb();
                        }
                    }
                    else
                    {
                        logger.Error("OneCard - Inquiry Failure: Missing or invalid StoredValue CardSwipe");
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        transaction.SaveToDb();
                    }
                }
                else
                {
                    logger.Error("OneCard - Inquiry Failure: Missing or invalid SessionId");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    transaction.SaveToDb();
                }
            }
            catch (Exception e)
            {
                // As in Purchase, an exception leaves Status unset and the transaction unsaved.
                logger.Error(e, $"StoredValuePurchase Error - An unhandled exception has occurred while attempting a Loyalty Purchase");
            }
        }

        /// <summary>
        /// These capability flags return fixed values; of the six, only HasNFC reports true for
        /// this client.
        /// </summary>
        public bool HasPromotionCodes()
        {
            return false;
        }

        public bool HasFingerprint()
        {
            return false;
        }

        public bool HasOfflineCC()
        {
            return false;
        }

        public bool HasNFC()
        {
            return true;
        }

        public bool DeviceDriven()
        {
            return false;
        }

        public bool HasAccountManagement()
        {
            return false;
        }

        /// <summary>
        /// Both resolvers perform the same heartland classification on a single swipe.
        /// </summary>
        private void ResolvePurchaseCardType(CardData x)
        {
            GetCardDataType(x);
        }

        private void ResolveReversalCardType(CardData x)
        {
            GetCardDataType(x);
        }
    }
}
