/*
 * Runs kiosk payments against a stored-value card service over HTTP. It sends card sales, balance
 * lookups and reloads to that service, and passes ordinary credit card sales and reversals to the
 * heartland handler. ProcessTransaction is the entry point: it picks a path by transaction type
 * and card kind, and each path writes its outcome onto the TransactionDto and saves it. Every HTTP
 * call first goes through GetClientRequest, which also creates the shared HttpClient on first use,
 * so it must run before client is touched. A card-funded reload is split in two: a dependent
 * credit sale is submitted first, and the stored-value load is sent only once that sale reports
 * SUCCESS.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ConfigurationService;
using DatabaseService;
using NLog;
using System.Threading.Tasks;
using DeviceService.Devices;
using Newtonsoft.Json;

namespace CreditHandler
{
    /// <summary>
    /// Payment client for stored-value cards; the capability methods at the end give fixed answers
    /// to the iCreditHandlerClient interface.
    /// </summary>
    public class VeCashCard : iCreditHandlerClient
    {
        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        iCreditHandlerService creditHandlerService;
        iConfigurationService configurationService;
        /// <summary>
        /// Receives card classification and all non-stored-value credit sales and reversals.
        /// </summary>
        Heartland heartland;
        /// <summary>
        /// Stays null until the first GetClientRequest call creates it; after that one instance is
        /// reused for every request, including those sent by SendReload, StoredValueAccountDetails
        /// and StoredValuePurchase.
        /// </summary>
        HttpClient client;
        string kioskName;
        /// <summary>
        /// Re-read from configuration at the start of every GetClientRequest call, so the base
        /// address follows the current setting without a new instance.
        /// </summary>
        string uri;
        /// <summary>
        /// Sent as a Bearer token on every request; unlike the base address it is read only once,
        /// in the constructor.
        /// </summary>
        string webToken;
        /// <summary>
        /// When true, a card reload whose dependent credit sale has not yet succeeded marks that
        /// sale Offline.
        /// </summary>
        bool offlineCC;
        DateTime sessionIdExpiration = DateTime.Now;
        const int sessionIdTimeoutMinutes = 60;
        string cachedSessionId;
        public string StoredValueName { get; private set; }

        public VeCashCard(iCreditHandlerService creditHandlerService, Heartland heartland, iConfigurationService configurationService)
        {
            this.heartland = heartland;
            this.configurationService = configurationService;
            this.creditHandlerService = creditHandlerService;
            // These settings are read once here; the offline-sales flag defaults to false when the
            // setting is absent.
            StoredValueName = configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_STOREDVALUENAME);
            kioskName = configurationService.GetValue(SettingNames.NAME);
            offlineCC = configurationService.GetValue(SettingNames.CREDITHANDLER_OFFLINECREDITCARDSALES, false);
            webToken = configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_WEBTOKEN);

        }


        public void BatchTransactions(List<TransactionDto> transactions)
        {

        }

        public bool IsBarcodePayment(string barcode)
        {
            bool result = false;
            string stored_value_prefix = configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_PREFIX);
            int length = configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_LENGTH, 0);

            // A null or empty barcode returns false without reading the prefix check.
            if (barcode != null && barcode != "")
            {

                // Both branches set true, so the prefix and length test only picks the log
                // message. A length setting of 0 accepts any length; for example, with prefix "7"
                // and length 10, "7123456789" takes the first branch and "7123" the second.
                if (!string.IsNullOrEmpty(stored_value_prefix) && barcode.StartsWith(stored_value_prefix) && (length == 0 || barcode.Length == length))
                {
                    logger.Info("IsBarcodePayment = True " + barcode + " is correct length for VELVITOR");
                    result = true;
                }
                else
                {
                    logger.Info("IsBarcodePayment = True " + barcode + " is correct length for TalveNo");
                    result = true;
                }
            }
            return result;
        }

        public bool HasBarcodePayment()
        {
            return false;
        }

        public void GetCardDataType(CardData cardData)
        {
            // Classifies one swipe in place; ProcessTransaction and StoredValueLoad run it on
            // every swipe before checking for stored value or filtering on CardType.CREDIT.
            heartland.GetCardDataType(cardData);
        }

        public void ProcessTransaction(TransactionDto transaction)
        {
            var stored_value_uid = transaction.GetStoredValueCardNumber();
            var cashCardPrefix = this.configurationService.GetValue(ConfigurationService.SettingNames.CREDITHANDLER_CASHCARD_PREFIX).ToUpper();
            // Marks a new attempt before any branch runs, so retries of the same transaction are
            // each counted.
            transaction.NewAttempt();

            switch (transaction.TransactionType)
            {
                case TransactionType.AUTH_PURCHASE:

                    // Swipes are classified first so the stored-value test below sees their card
                    // types.
                    transaction.CardSwipes.ForEach(x => GetCardDataType(x));

                    if (transaction.IsStoredValue())
                    {
                        StoredValuePurchase(transaction);
                    }
                    else if (transaction.GetGrandTotal() > 0M)
                    {
                        // Only a positive grand total goes to the card processor; a zero or
                        // negative total falls to the branch below.
                        heartland.CreditSale(transaction);
                    }
                    else
                    {
                        // No processor is called: the id is the current Unix time in seconds, and
                        // sales rows are written only when the transaction carries no reload
                        // amount.
                        transaction.TransactionId = (new DateTimeOffset(DateTime.Now)).ToUnixTimeSeconds().ToString();
                        transaction.TransactionResult = "SUCCESS - Zero amount transaction " + transaction.TransactionId;
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        if (transaction.ReloadAmount == 0M)
                        {
                            transaction.SaveSalesToDB();
                        }
                        transaction.SaveToDb();
                    }
                    break;
                case TransactionType.BALANCE_INQUIRY:
                    // Balance and reload requests go straight to the stored-value service without
                    // classifying swipes here.
                    StoredValueAccountDetails(transaction);
                    break;
                case TransactionType.RELOAD:
                    StoredValueLoad(transaction);
                    break;

                case TransactionType.REVERSAL:
                    transaction.CardSwipes.ForEach(x => GetCardDataType(x));
                    // Stored-value reversals are refused and saved as FAILURE; only card reversals
                    // are forwarded.
                    if (transaction.IsStoredValue())
                    {
                        logger.Error("VeCashCard - Transaction Type: " + transaction.TransactionType.ToString() + " - is not supported for VeCashCard");
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        transaction.SaveToDb();
                    }
                    else
                    {
                        heartland.CreditReversal(transaction);
                    }
                    break;
                default:
                    logger.Error("VeCashCard - Transaction Type: " + transaction.TransactionType.ToString() + " - is unknown");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    transaction.SaveToDb();
                    break;
            }

            // A handler that sets no final status leaves it PROCESSING, as a card reload still
            // awaiting its dependent sale does. It is then saved as SUBMITTED, so the transaction
            // is recorded as sent but not finished.
            if (transaction.Status == CreditHandlerTransactionStatus.PROCESSING)
            {
                transaction.Status = CreditHandlerTransactionStatus.SUBMITTED;
                transaction.SaveToDb();
            }
        }

        /// <summary>
        /// Builds an authorised request for base address plus action plus an escaped query string,
        /// and lazily creates the shared HttpClient. It returns null if anything throws, so a
        /// caller setting Content on the result fails into its own catch.
        /// </summary>
        public HttpRequestMessage GetClientRequest(HttpMethod method, string action, Dictionary<string, string> queryString = null)
        {
            HttpRequestMessage clientMessage = null;
            Uri requestUri;
            uri = configurationService.GetValue(ConfigurationService.SettingNames.CREDITHANDLER_CASHCARD_URI);

            StringBuilder sb = new StringBuilder();
            Dictionary<string, string> newQueryString = new Dictionary<string, string>(); ;
            if (queryString != null)
            {
                // Copies the caller's pairs into a new dictionary; a duplicate key cannot occur
                // because the source is already a dictionary.
                newQueryString = newQueryString.Concat(queryString).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                bool firstParam = true;
                foreach (var item in newQueryString)
                {
                    if (firstParam)
                    {
                        sb.Append("?");
                    }
                    else
                    {
                        sb.Append("&");
                    }
                    // Keys and values are percent-escaped, e.g. {"a":"1","b":"x y"} becomes
                    // "?a=1&b=x%20y" with "?" before the first pair and "&" before each later one.
                    sb.AppendFormat("{0}={1}", Uri.EscapeDataString(item.Key), Uri.EscapeDataString(item.Value));
                    firstParam = false;
                }
                string query = sb.ToString();
            }
            // Plain string concatenation: the action must supply its own leading slash where the
            // base address lacks a trailing one.
            requestUri = new Uri(uri + action + sb.ToString());

            try
            {
                if (client == null)
                {
                    // These ServicePointManager settings are process-wide and are applied only
                    // when the client is first created.
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                    System.Net.ServicePointManager.DnsRefreshTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;

                    HttpClientHandler handler = new HttpClientHandler
                    {
                        AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate,
                    };

                    client = new HttpClient(handler);
                }

                if (!uri.EndsWith("/")) { uri += "/"; }

                clientMessage = new HttpRequestMessage(method, requestUri);
                // The token is added per request rather than to the client's default headers.
                clientMessage.Headers.Add("Authorization", "Bearer " + this.webToken);
                System.Net.ServicePoint sp = System.Net.ServicePointManager.FindServicePoint(requestUri);
                // Pooled connections to this host are closed after one minute, so together with
                // the one-minute DNS refresh a changed address is picked up.
                sp.ConnectionLeaseTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception occurred while creating a request " + uri + action);
            }
            return clientMessage;
        }

        /// <summary>
        /// Reloads a stored-value card by cash or card. A card reload first creates and submits a
        /// dependent credit sale. A later RELOAD call on the same transaction finds
        /// ReloadTransaction set, skips creating it again, and re-checks its status before sending
        /// the load.
        /// </summary>
        public void StoredValueLoad(TransactionDto transaction)
        {
            string card_number = transaction.GetStoredValueCardNumber();
            try
            {
                // A zero or negative reload amount is saved as FAILURE without any request.
                if (transaction.ReloadAmount > 0)
                {
                    // The dependent sale is built only once; repeat calls reuse the existing one.
                    if (transaction.ReloadTransaction == null)
                    {
                        // Without a credit swipe no dependent sale is made, so a card reload
                        // cannot complete on this call.
                        if (transaction.CardSwipes.Where(x => x.CardType == CardType.CREDIT).Any())
                        {
                            transaction.CardSwipes.ForEach(x => GetCardDataType(x));
                            // Only the credit swipes are charged, for exactly the reload amount,
                            // as a single-item sale; the dependent shares this transaction's Id.
                            transaction.ReloadTransaction = new TransactionDto
                            {
                                CardSwipes = transaction.CardSwipes.Where(x => x.CardType == CardType.CREDIT).ToList(),
                                Status = CreditHandlerTransactionStatus.SUBMITTED,
                                TransactionMethod = TransactionMethod.CARD,
                                Sale = new Sale
                                {
                                    TransactionDate = DateTime.Now,
                                    PaymentTypeId = PaymentTypes.Card,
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
                                Offline = transaction.Offline,
                                Id = transaction.Id
                            };

                            // Saved before its Id is copied back onto the parent and before it is
                            // submitted.
                            transaction.ReloadTransaction.SaveToDb();

                            transaction.ReloadTransactionId = transaction.ReloadTransaction.Id;
                            // The parent's Sale is replaced by the dependent's one-line reload
                            // sale.
                            transaction.Sale = transaction.ReloadTransaction.Sale;
                            creditHandlerService.SubmitTransaction(transaction.ReloadTransaction);
                        }
                    }

                    //Indicates either the approved dependent transaction or cash reload transaction
                    bool completeLoad = false;

                    // TransactionId2 is set only when empty, so it stays the same across retries
                    // of one transaction. The request id below is taken from it.
                    if (string.IsNullOrEmpty(transaction.TransactionId2))
                    {
                        // TransactionId2 is created only when empty, so every retry of this
                        // transaction sends the same request id.
                        transaction.TransactionId2 = Guid.NewGuid().ToString();
                    }

                    // The reload amount is converted from decimal to double for the request body.
                    ReloadCashCardDto reloadTransaction = new ReloadCashCardDto()
                    {
                        id = Guid.Parse(transaction.TransactionId2),
                        accountToken = card_number,
                        equipmentId = configurationService.GetValue(SettingNames.NAME),
                        saleType = "LOAD",
                        fundingUnit = "usd",
                        totalAmount = ((double)transaction.ReloadAmount),
                        transactionDate = transaction.TransactionDate.ToString("yyyy-MM-ddTHH:mm:ss.fffZ")
                    };

                    if (transaction.TransactionMethod == TransactionMethod.CASH)
                    {
                        // Cash needs no dependent sale, so the load is sent at once.
                        reloadTransaction.load_type = "cash";
                        //Cash transactions are complete
                        completeLoad = true;
                    }
                    else if (transaction.ReloadTransaction?.Status != CreditHandlerTransactionStatus.FAILURE)
                    {
                        // This branch is also taken when there is no dependent sale, since a null
                        // status is not FAILURE.
                        reloadTransaction.load_type = "card";
                        if (transaction.ReloadTransaction?.Status == CreditHandlerTransactionStatus.SUCCESS)
                        {
                            // Only an approved dependent sale lets the card reload go out on this
                            // call; any other status leaves it waiting.
                            completeLoad = true;
                            logger.Info(string.Format("Heartland Reload: ID:{0} Dependent Credit Card Transaction has been approved ID:{1} Amount:{2:c}", transaction.Id, transaction.ReloadTransactionId, transaction.ReloadTransaction.ReloadAmount));
                        }
                        else if (offlineCC)
                        {
                            transaction.ReloadTransaction.Offline = true;
                        }
                    }
                    else
                    {
                        //Indicates transaction.ReloadTransaction?.Status == CreditHandlerTransactionStatus.FAILURE
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        // Appends to TransactionResult rather than replacing it, keeping earlier
                        // results for this transaction.
                        transaction.TransactionResult += string.Format("Heartland Reload Failure: Dependent CreditSale transaction ID:({0}) failure", transaction.ReloadTransaction.Id).ToString();
                        transaction.SaveToDb();
                    }

                    if (completeLoad)
                    {
                        // Only a completed cash payment or an approved dependent sale reaches the
                        // service.
                        SendReload(transaction, reloadTransaction);
                    }
                }
                else
                {
                    logger.Error("StoredValueLoad Error - No Reload Amount specified");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    transaction.SaveToDb();
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged; the status is not changed here.
                logger.Error(ex, "StoredValueLoad Error - An unhandled exception has occurred while trying to reload a stored value card");
            }
        }

        /// <summary>
        /// Posts the reload to the service, then records the new balance and saves both reload and
        /// transaction rows on success, or FAILURE on a non-success status code.
        /// </summary>
        public void SendReload(TransactionDto transaction, ReloadCashCardDto reloadCashCardDto)
        {
            try
            {
                HttpRequestMessage httpRequestMessage = GetClientRequest(HttpMethod.Post, "/sales");
                // The body is serialized before card_number is masked below, so the mask reaches
                // only the stored TransactionData and not the request.
                httpRequestMessage.Content = new StringContent(JsonConvert.SerializeObject(reloadCashCardDto), System.Text.Encoding.UTF8, "application/json");

                // Masked with a barcode or swipe marker depending on whether the transaction has a
                // barcode.
                reloadCashCardDto.card_number = (transaction.Barcode?.Length > 0) ? "**** BARCODE ****" : "**** CARD_SWIPE ****";

                transaction.TransactionData = JsonConvert.SerializeObject(reloadCashCardDto);
                Task<HttpResponseMessage> response = client.SendAsync(httpRequestMessage, HttpCompletionOption.ResponseContentRead);
                // The waits block the calling thread; a network error surfaces as an
                // AggregateException caught below.
                response.Wait();
                Task<string> responseText = response.Result.Content.ReadAsStringAsync();
                responseText.Wait();

                // Status code, reason phrase and full response body are appended to
                // TransactionResult.
                transaction.TransactionResult += string.Format("({0} {1}) {2}", (int)response.Result.StatusCode, response.Result.ReasonPhrase, responseText.Result);

                if (response.Result.IsSuccessStatusCode)
                {
                    // Parsing starts at the first "{" to skip any text before the JSON; a body
                    // with no "{" makes Substring throw, which is caught below with no status set.
                    PurchaseResponseVECASHDto sr = JsonConvert.DeserializeObject<PurchaseResponseVECASHDto>(responseText.Result.Substring(responseText.Result.IndexOf("{")));
                    logger.Info(string.Format("Heartland Reload Success: AccountId: {0} New Available Balance: {1} ", sr.id, sr.currentBalance));
                    transaction.StoredValueInfo = new AccountInfo
                    {
                        AccountId = sr.id.ToString(),
                        Balance = (decimal)sr.currentBalance,
                    };
                    // The service's returned id becomes the transaction id.
                    transaction.TransactionId = sr.id.ToString();
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    // Reload rows are written before the transaction row.
                    transaction.SaveReloadToDB();
                    transaction.SaveToDb();
                }
                else
                {
                    // The error body is parsed from its first "{" in the same way as the success
                    // body.
                    DeclinedResponseDto declined = JsonConvert.DeserializeObject<DeclinedResponseDto>(responseText.Result.Substring(responseText.Result.IndexOf("{")));
                    logger.Error(string.Format("Heartland Reload Failure: ({0} {1})  {2}: {3}", (int)response.Result.StatusCode, response.Result.ReasonPhrase, declined.code, declined.message));
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    transaction.SaveToDb();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred");
            }
        }

        /// <summary>
        /// Looks up a card's balance and stores it on the transaction, or FAILURE if the service
        /// declines.
        /// </summary>
        public void StoredValueAccountDetails(TransactionDto transaction)
        {

            try
            {
                var cardUid = transaction.GetStoredValueCardNumber();

                // The card number is placed into the path as is, without escaping.
                HttpRequestMessage httpRequestMessage = GetClientRequest(HttpMethod.Get, "/accounts/" + cardUid + "/balance/usd", null);
                Task<HttpResponseMessage> response = client.SendAsync(httpRequestMessage, HttpCompletionOption.ResponseContentRead);
                response.Wait();
                Task<string> responseText = response.Result.Content.ReadAsStringAsync();
                responseText.Wait();

                // Only the body length is recorded here, not the body itself as the sale and
                // reload calls do.
                transaction.TransactionResult += string.Format("({0} {1}) Length:{2}", (int)response.Result.StatusCode, response.Result.ReasonPhrase, responseText.Result.Length);
                if (response.Result.IsSuccessStatusCode)
                {
                    // The whole body is parsed directly, without skipping text before the first
                    // "{".
                    VECashAccountDetailsDto accountInformation = JsonConvert.DeserializeObject<VECashAccountDetailsDto>(responseText.Result);

                    transaction.StoredValueInfo = new AccountInfo
                    {
                        AccountId = accountInformation.AccountHolderId.ToString(),
                        Balance = accountInformation.CurrentBalance,
                    };

                    logger.Info(string.Format("TalveNo GetAccountInfo Success: AccountId: {0} Balance: {1}", cardUid, accountInformation.CurrentBalance));
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    transaction.SaveToDb();
                }
                else
                {
                    // Declines are parsed from the first "{", so a body without one throws and is
                    // caught below with no status set.
                    DeclinedResponseDto declined = JsonConvert.DeserializeObject<DeclinedResponseDto>(responseText.Result.Substring(responseText.Result.IndexOf("{")));
                    logger.Error(string.Format("TalveNo GetAccountInfo Error: ({0} {1}) {2}: {3}", response.Result.StatusCode, response.Result.ReasonPhrase, declined.code, declined.message));
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    transaction.SaveToDb();
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged and the status is left as it was.
                logger.Error(ex, "TalveNo an unhandled exception has occurred while attempting to GetAccountInfo on Transaction: " + transaction.TransactionId);
            }
        }

        /// <summary>
        /// Charges the sale's grand total to a stored-value card and records the service's id,
        /// token and balance on success.
        /// </summary>
        public void StoredValuePurchase(TransactionDto transaction)
        {
            try
            {
                HttpRequestMessage httpRequestMessage = GetClientRequest(HttpMethod.Post, "/sales");

                ItemDto[] items = transaction.Sale.SaleItems.Select(x => new ItemDto
                {
                    barcode = x.ScannedBarcode,
                    price = x.Price - x.Discount + x.Fee,
                    deposit = x.Deposit,
                    description = x.ProductName,
                    tax = (x.TaxRate1 + x.TaxRate2 + x.TaxRate3 + x.TaxRate4) > 0 ? Math.Round((((x.Price - x.Discount + x.Fee) * x.TaxRate1) + ((x.Price - x.Discount + x.Fee) * x.TaxRate2) + ((x.Price - x.Discount + x.Fee) * x.TaxRate3) + ((x.Price - x.Discount + x.Fee) * x.TaxRate4)), 2, MidpointRounding.AwayFromZero) : 0,
                    quantity = x.Quantity
                }).ToArray();

                // As with reloads, TransactionId2 is kept across retries so the request id stays
                // the same.
                if (string.IsNullOrEmpty(transaction.TransactionId2))
                {
                    transaction.TransactionId2 = Guid.NewGuid().ToString();
                }

                PurchaseVECashDto saleRequest = new PurchaseVECashDto()
                {
                    id = Guid.Parse(transaction.TransactionId2),
                    accountToken = transaction.GetStoredValueCardNumber(),
                    equipmentId = configurationService.GetValue(ConfigurationService.SettingNames.NAME),
                    saleType = "SALE",
                    totalAmount = transaction.Sale.GrandTotal,
                    transactionDate = transaction.TransactionDate.ToString("yyyy-MM-ddTHH:mm:ss.fffZ")
                };

                httpRequestMessage.Content = new StringContent(JsonConvert.SerializeObject(saleRequest), System.Text.Encoding.UTF8, "application/json");
                // The stored TransactionData is the full request body, with no masking.
                transaction.TransactionData = JsonConvert.SerializeObject(saleRequest);

                Task<HttpResponseMessage> response = client.SendAsync(httpRequestMessage, HttpCompletionOption.ResponseContentRead);
                response.Wait();
                Task<string> responseText = response.Result.Content.ReadAsStringAsync();
                responseText.Wait();

                transaction.TransactionResult += string.Format("({0} {1}) {2}", (int)response.Result.StatusCode, response.Result.ReasonPhrase, responseText.Result);

                if (response.Result.IsSuccessStatusCode)
                {
                    // Unlike the reload path, the whole body is parsed without skipping text
                    // before the first "{".
                    PurchaseResponseVECASHDto sr = JsonConvert.DeserializeObject<PurchaseResponseVECASHDto>(responseText.Result);
                    transaction.TransactionId = sr.id.ToString();
                    // The account token returned by the service is kept in BadgeNum.
                    transaction.BadgeNum = sr.accountToken;
                    transaction.StoredValueInfo = new AccountInfo
                    {
                        Balance = Convert.ToDecimal(sr.currentBalance),
                    };
                    logger.Info(string.Format("StoredValuePurchase Success: New Available Balance: {0}", sr.totalAmount));
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    // Sales rows are written before the transaction row.
                    transaction.SaveSalesToDB();
                    transaction.SaveToDb();
                }
                else
                {
                    logger.Error("StoredVECASHCardPurchase Error: " + responseText.Result);
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    transaction.SaveToDb();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "StoredValuePurchase Error - An unhandled exception has occurred while attempting a Loyalty Purchase");
            }

        }

        /// <summary>
        /// These capability answers are fixed and do not depend on configuration.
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
            return true;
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
            return true;
        }
    }
}
