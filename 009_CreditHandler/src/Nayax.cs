/*
 * Implements iCreditHandlerClient for Nayax. Card purchases run on a physical terminal and are
 * driven by events, while balance inquiries and stored-value reloads go to the Nayax Lynx HTTP
 * API. ProcessTransaction dispatches on the transaction type. Purchase subscribes to the
 * terminal's events, starts a sale session, then blocks on two AutoResetEvents that the event
 * handlers signal. Each HTTP request is built by GetClientRequest, which creates the shared
 * HttpClient on first use and calls GetToken before attaching the bearer token. GetToken uses that
 * client, so GetClientRequest must run first. Results are written onto the TransactionDto and
 * saved through its save methods.
 */
using ConfigurationService;
using DatabaseService;
using DeviceService.Devices;
using NLog;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace CreditHandler
{
    public class Nayax : iCreditHandlerClient
    {
        private DeviceService.Devices.iNayaxTerminal nayaxTerminal;
        private ConfigurationService.iConfigurationService configurationService;
        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        public string StoredValueName { get; private set; }

        /// <summary>
        /// Holds the bearer token from the last successful GetToken call. It is attached to every
        /// Lynx request, and if a later token call fails the previous value is sent again.
        /// </summary>
        private string token;
        private DateTime tokenExpiration;
        /// <summary>
        /// Signalled by NayaxTerminal_SaleTransactionCompleted. Purchase waits on it for the sale
        /// outcome after the session has begun.
        /// </summary>
        private AutoResetEvent terminal;
        /// <summary>
        /// Signalled by NayaxTerminal_SessionBegin. Purchase waits on it first.
        /// </summary>
        private AutoResetEvent session;
        private bool transactionResult;
        /// <summary>
        /// Purchase sets this and sessionTimedOut to true, and only the event handlers clear them.
        /// If a flag is still true after a wait, the matching event never arrived.
        /// </summary>
        private bool timedOut;
        private bool sessionTimedOut;
        /// <summary>
        /// Created on the first GetClientRequest call and reused by every later request and by
        /// GetToken.
        /// </summary>
        private HttpClient client;

        public Nayax(DeviceService.Devices.iNayaxTerminal nayaxTerminal, ConfigurationService.iConfigurationService configuration)
        {
            this.nayaxTerminal = nayaxTerminal;
            this.configurationService = configuration;
            this.StoredValueName = "Nayax";
            // Both events start unsignalled, so a wait blocks until a handler calls Set or the
            // timeout expires.
            this.terminal = new AutoResetEvent(false);
            this.session = new AutoResetEvent(false);
            this.tokenExpiration = DateTime.MinValue;
        }

        public HttpRequestMessage GetClientRequest(HttpMethod method, string action, Dictionary<string, string> query = null)
        {
            HttpRequestMessage request = null;

            var url = this.configurationService.GetValue(SettingNames.CREDITHANDLER_NAYAXLYNX_URL);

            try
            {
                if (client == null)
                {
                    // TLS 1.2 and a one-minute DNS refresh are set process-wide through
                    // ServicePointManager before the first client is built.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    ServicePointManager.DnsRefreshTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;
                    client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate });
                }

                // The base URL is given a trailing slash so that "action" is joined as a path
                // segment; GetToken does the same.
                if (!url.EndsWith("/"))
                {
                    url = url + "/";
                }

                var queryString = string.Empty;

                if (query != null && query.Count > 0)
                {
                    // FormUrlEncodedContent is used only to produce the URL-encoded
                    // "key=value&..." text. No request body is set from it.
                    using (var content = new FormUrlEncodedContent(query))
                    {
                        queryString = "?" + content.ReadAsStringAsync().Result;
                    }
                }

                var uri = new Uri(url + action + queryString);
                this.logger.Info("Nayax Lynx GetClientRequest: " + url + action + queryString);

                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                request = new HttpRequestMessage(method, uri);
                // A new token is requested for every request built here. Its boolean result is
                // ignored, and the current token field is used either way.
                this.GetToken();
                request.Headers.Add("Authorization", "Bearer " + this.token);
                request.Headers.Add("Accept", "application/json");

                // A one-minute lease makes pooled connections to this endpoint close and reopen,
                // so they pick up DNS changes.
                ServicePointManager.FindServicePoint(uri).ConnectionLeaseTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;

            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception occurred while creating a Nayax Lynx request for " + url + " on action:" + action);
            }

            return request;
        }

        /// <summary>
        /// POSTs the configured credentials as JSON to "token/auth". On a success status it stores
        /// the returned token and its expiration, converted to UTC. It returns true whenever no
        /// exception is thrown, including on a non-success status, where the token field is left
        /// unchanged.
        /// </summary>
        public bool GetToken()
        {
            var result = false;
            var action = "token/auth";
            var url = this.configurationService.GetValue(SettingNames.CREDITHANDLER_NAYAXLYNX_URL);
            try
            {
                this.logger.Info("Nayax Lynx GetToken: " + url + action);

                // Trimming any trailing slash and then adding one gives "base/token/auth" whether
                // or not the configured URL ends in "/".
                var uri = new Uri(url.TrimEnd('/') + "/" + action);
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, uri);
                ServicePointManager.FindServicePoint(uri).ConnectionLeaseTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;
                request.Headers.Add("Accept", "application/json");

                var dto = new TokenRequestDto
                {
                    Usr = this.configurationService.GetValue(SettingNames.CREDITHANDLER_NAYAXLYNX_USERNAME),
                    Pwd = this.configurationService.GetValue(SettingNames.CREDITHANDLER_NAYAXLYNX_PASSWORD),
                    ExpirationUTC = DateTime.Now.AddHours(12).ToString("u"),
                    TokenId = this.configurationService.GetValue(SettingNames.CREDITHANDLER_NAYAXLYNX_TOKENID)
                };

                request.Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(dto), Encoding.UTF8, "application/json");

                var postTask = client.SendAsync(request);
                postTask.Wait();

                var content = postTask.Result.Content.ReadAsStringAsync();
                content.Wait();

                if (postTask.Result.IsSuccessStatusCode)
                {
                    var messages = Newtonsoft.Json.JsonConvert.DeserializeObject<TokenResponseDto>(content.Result);

                    this.token = messages.Token;
                    // If TryParse fails, its out argument leaves tokenExpiration at
                    // DateTime.MinValue.
                    if (!DateTime.TryParse(messages.ExpirationUTC, out this.tokenExpiration))
                    {
                        this.logger.Error("Unable to parse tokenExpiration");
                    }
                    else
                    {
                        this.tokenExpiration = this.tokenExpiration.ToUniversalTime();
                    }
                }

                result = true;

            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception occurred while attempting to obtain a Nayax token @ " + url + " on action:" + action);
            }

            return result;
        }


        public void BatchTransactions(List<TransactionDto> transactions)
        {
            return;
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
        /// Every card is reported as a magnetic-stripe card, whatever the card data holds.
        /// </summary>
        public void GetCardDataType(CardData cardData)
        {
            cardData.CardType = CardType.MAG;
        }

        /// <summary>
        /// Marks a new attempt, flags the transaction as offline, and then dispatches on the type.
        /// Purchases with a positive total go to the terminal. Zero totals succeed at once without
        /// contacting the terminal. Balance inquiries and reloads go to the Lynx API, and unknown
        /// types fail.
        /// </summary>
        public void ProcessTransaction(TransactionDto transaction)
        {
            transaction.NewAttempt();
            transaction.Offline = true;
            
            switch (transaction.TransactionType)
            {
                case TransactionType.AUTH_PURCHASE:
                    if (transaction.GetGrandTotal() > 0.00M)
                    {
                        transaction.Sale.PaymentTypeId = PaymentTypes.CREDITCARD;
                        this.Purchase(transaction);
                        break;
                    }
                    else
                    {
                        // Zero-amount transactions take the current Unix time in seconds as their
                        // ID.
                        transaction.TransactionId = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString();
                        transaction.TransactionResult = "SUCCESS - Zero amount transaction " + transaction.TransactionId;
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        // Sales rows are saved only when no reload amount rides on the zero-amount
                        // transaction.
                        if (transaction.ReloadAmount == 0.00M) { 
                            transaction.SaveSalesToDB();
                        }
                        transaction.SaveToDb();
                        break;
                    }

                case TransactionType.BALANCE_INQUIRY:
                    this.GetAccountInfo(transaction);
                    break;

                case TransactionType.RELOAD:
                    this.StoredValueLoad(transaction);
                    break;

                default:
                    logger.Error("Nayax - Transaction Type: " + transaction.TransactionType.ToString() + " - is unknown");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    transaction.SaveToDb();
                    break;
            }

            // Any path that leaves the status at PROCESSING is marked SUBMITTED and saved. For
            // example, an exception caught in GetAccountInfo or StoredValueLoad leaves the status
            // unchanged, and so does a reload of zero.
            if (transaction.Status == CreditHandlerTransactionStatus.PROCESSING)
            {
                transaction.Status = CreditHandlerTransactionStatus.SUBMITTED;
                transaction.SaveToDb();
            }
        }

        /// <summary>
        /// GETs "cards/{card}/credit" and appends the HTTP status, reason and body length to
        /// TransactionResult, for example "(200 OK) Length:14". On success the body is read as a
        /// map of names to decimals, and the "value" entry becomes the balance.
        /// </summary>
        private void GetAccountInfo(TransactionDto transaction)
        {
            try
            {
                var cardNumber = transaction.GetStoredValueCardNumber();

                var request = this.GetClientRequest(HttpMethod.Get, "cards/" + cardNumber +  "/credit");

                var message = client.SendAsync(request);
                message.Wait();

                var content = message.Result.Content.ReadAsStringAsync();
                content.Wait();

                transaction.TransactionResult += string.Format("({0} {1}) Length:{2}", (int)message.Result.StatusCode, message.Result.ReasonPhrase, content.Result.Length);

                if (message.Result.IsSuccessStatusCode)
                {
                   
                    // A body containing a value that cannot be read as a decimal throws here. The
                    // catch below then logs it without setting a status.
                    var messages = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string,decimal>>(content.Result);

                    decimal balance = 0;
                    // A missing "value" key leaves the balance at 0, which is still saved as a
                    // successful inquiry.
                    if(!messages.TryGetValue("value", out balance))
                        logger.Error("Unable to parse balance");

                    transaction.StoredValueInfo = new AccountInfo()
                    {
                        AccountId = cardNumber,
                        Balance = balance,
                        Attributes = new Dictionary<string, string>()
                    };

                    this.logger.Info("GetAccountInfo Success: AccountId: " + cardNumber +  " Balance: " + balance.ToString("c"));
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    transaction.SaveToDb();
                }
                else
                {
                    this.logger.Error(string.Format("GetAccountInfo Error: ({0} {1})", message.Result.StatusCode, message.Result.ReasonPhrase));
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    transaction.SaveToDb();
                }

            }
            catch (Exception ex)
            {
                this.logger.Error(ex, "An unhandled exception has occurred while attempting to GetAccountInfo on Transaction: " + transaction.TransactionId);
            }
        }

        /// <summary>
        /// Adds credit to a stored-value card only when ReloadAmount is above zero; otherwise it
        /// does nothing. The amount and a remark are sent in the query string. For example, an
        /// amount of 10.00 with a NAME setting of "Site1" gives
        /// "?CardCredit=10.00&amp;CreditChangeRemarks=Site1-cashReload".
        /// </summary>
        public void StoredValueLoad(TransactionDto transaction)
        {
            try
            {
                if (transaction.ReloadAmount > 0.00M)
                {
                    var cardNumber =  transaction.GetStoredValueCardNumber();

                    var clientId = this.configurationService.GetValue(SettingNames.NAME);

                    Dictionary<string,string> parms = new Dictionary<string,string>()
                                    { 
                                        { "CardCredit", transaction.ReloadAmount.ToString() },
                                        {"CreditChangeRemarks", clientId + "-cashReload" }
                                    };

                    var request = this.GetClientRequest(HttpMethod.Post, "cards/" + cardNumber +  "/credit/add", parms);

                    var message = client.SendAsync(request);
                    message.Wait();

                    var content = message.Result.Content.ReadAsStringAsync();
                    content.Wait();

                    // Unlike GetAccountInfo, the full response body is appended to
                    // TransactionResult here.
                    transaction.TransactionResult += string.Format("({0} {1}) {2}", (int)message.Result.StatusCode, message.Result.ReasonPhrase, content.Result);

                    if (message.Result.IsSuccessStatusCode)
                    {
                        var messages = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, decimal>>(content.Result);

                        decimal balance = 0;
                        if (!messages.TryGetValue("value", out balance))
                            logger.Error("Unable to parse balance");

                        this.logger.Info("Reload Success: AccountId: " +  cardNumber + " New Available Balance: " + balance.ToString("c"));

                        transaction.StoredValueInfo = new AccountInfo()
                        {
                            AccountId = cardNumber,
                            Balance = balance,
                            Attributes = new Dictionary<string, string>()
                        };

                        // A successful reload's ID is the current local time in the sortable "u"
                        // format.
                        transaction.TransactionId = DateTime.Now.ToString("u");
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        // The reload record is saved before the transaction row.
                        transaction.SaveReloadToDB();
                        transaction.SaveToDb();

                    }
                    else
                    {
                        // The failure is saved first. The error body is then parsed from its first
                        // "{"; a body with no "{" throws, and the exception is caught below.
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        transaction.SaveToDb();
                        var messages = Newtonsoft.Json.JsonConvert.DeserializeObject<DeclinedResponseDto>(content.Result.Substring(content.Result.IndexOf("{")));
                        this.logger.Error(string.Format("Heartland Reload Failure: ({0} {1})  {2}: {3}", (int)message.Result.StatusCode, message.Result.ReasonPhrase, messages.code, messages.message));
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.Error(ex, "StoredValueLoad Error - An unhandled exception has occurred while trying to reload a stored value card");
            }
        }

        /// <summary>
        /// Resets both flags and both events, then subscribes to the terminal's events before
        /// starting the sale session, so events raised during SaleSession are not missed. It waits
        /// for the session to begin, then for the sale to complete. It then unsubscribes and
        /// records success or failure.
        /// </summary>
        private void Purchase(TransactionDto transaction)
        {
            this.transactionResult = false;
            this.timedOut = true;
            this.sessionTimedOut = true;
            this.terminal.Reset();
            this.session.Reset();

            nayaxTerminal.SessionBegin += NayaxTerminal_SessionBegin;
            nayaxTerminal.SaleTransactionCompleted += NayaxTerminal_SaleTransactionCompleted;

            nayaxTerminal.SaleSession(transaction.GetGrandTotal());

            int sessionTimeOut = configurationService.GetValue(SettingNames.DEVICES_NAYAXTERMINALSESSIONTIMEOUT, 30);
            // Configured timeouts are raised to a minimum. A session setting of 10 becomes 30,
            // while 45 stays 45.
            sessionTimeOut = sessionTimeOut > 30 ? sessionTimeOut : 30; //default to no less than 30 seconds

            int terminalTimeOut = configurationService.GetValue(SettingNames.DEVICES_NAYAXTERMINALTIMEOUT, 15);
            terminalTimeOut = terminalTimeOut > 15 ? terminalTimeOut : 15; //default to no less than 15 seconds

            // If SessionBegin does not arrive within the session timeout, the terminal wait is
            // skipped, and timedOut stays true.
            this.session.WaitOne(sessionTimeOut * 1000);

            if (!this.sessionTimedOut)
            {
                this.terminal.WaitOne(terminalTimeOut * 1000);
            }

            // Unsubscribing stops later Purchase calls from stacking duplicate handlers. Events
            // raised after this point are not observed.
            nayaxTerminal.SaleTransactionCompleted -= NayaxTerminal_SaleTransactionCompleted;
            nayaxTerminal.SessionBegin -= NayaxTerminal_SessionBegin;

            if (this.transactionResult)
            {
                transaction.TransactionId = (transaction.GenerateTimestamp()).ToString();
                transaction.TransactionResult = "SUCCESS " + transaction.GetGrandTotal().ToString("c");
                transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                transaction.SaveSalesToDB();
            }
            else
            {
                // The session is cancelled on any failure, whether a decline reported by the
                // terminal or a timeout.
                nayaxTerminal.CancelSession();
                // " - TIMED OUT" is appended only when SaleTransactionCompleted never fired. A
                // declined sale gives plain "FAILURE".
                transaction.TransactionResult = "FAILURE" + (this.timedOut ? " - TIMED OUT" : "");
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
            }

            transaction.SaveToDb();
        }

        private void NayaxTerminal_SessionBegin(object sender, EventArgs e)
        {
            // The flag is cleared before Set so that Purchase sees it as false once the wait
            // returns.
            this.sessionTimedOut = false;
            this.session.Set();
        }

        private void NayaxTerminal_SaleTransactionCompleted(object sender, bool transactionResult)
        {
            // The result and timedOut are written before Set, so Purchase reads them after it
            // wakes.
            this.transactionResult = transactionResult;
            this.timedOut = false;
            this.terminal.Set();
        }

        public bool HasPromotionCodes()
        {
            return false;
        }

        public bool HasFingerprint()
        {
            return false;
        }

        public bool HasNFC()
        {
            return false;
        }

        public bool HasOfflineCC()
        {
            return false;
        }

        /// <summary>
        /// Only DeviceDriven and HasAccountManagement report true among these capability flags.
        /// </summary>
        public bool DeviceDriven()
        {
            return true;
        }

        public bool HasAccountManagement()
        {
            return true;
        }

    }
}
