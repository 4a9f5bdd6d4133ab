/*
 * Connects a card reader to a SOAP stored-value payment service. ProcessTransaction sends each
 * TransactionDto by its type to a handler for purchase, balance lookup, reload, or token register
 * and unregister. Each handler builds a WCF client with GetClient, calls the service, and writes
 * status, request text, response XML and account data back onto the transaction before saving it.
 * Card-present calls use the CARDSWIPE_PROXIMITY settings plus a reader-derived serial prefix,
 * while token calls use the ECOMMERCE settings. A background loop started by the constructor polls
 * both profiles about once a day, copies the reader's serial number into configuration and stores
 * rotated passwords. That loop rewrites the reader fields serialNumber, serialNumberPrefix and
 * ReaderType while the transaction handlers read them, with no locking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Threading.Tasks;
using DatabaseService;
using DeviceService.Devices;
using NLog;
using ConfigurationService;
using System.Net;
using System.Text;
using CreditHandler.Commands.GlobalConnectCastles;

namespace CreditHandler
{
    /// <summary>
    /// One instance owns one reader, one configuration source and one background update task, which
    /// runs until cts is cancelled.
    /// </summary>
    public class ELBENEX: iCreditHandlerClient
    {
        /// <summary>
        /// Every endpoint, credential and serial number is read from here at the moment of each
        /// call rather than cached. Values saved by ProcessUpdates, such as a rotated password, are
        /// therefore used by the next request.
        /// </summary>
        private iConfigurationService configurationService;

        /// <summary>
        /// Its token decides whether the background loop continues and also wakes the loop's waits
        /// early. Once it is cancelled, the loop exits at its next check instead of sleeping out
        /// the rest of a day.
        /// </summary>
        private CancellationTokenSource cts = new CancellationTokenSource();
        /// <summary>
        /// A single static logger is shared by all instances and by the background task.
        /// </summary>
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Single-letter entry-type codes sent to the service as the entry-type argument. The
        /// swipe, contactless, EMV and token codes are chosen per call below.
        /// </summary>
        private const string ENTRY_TYPE_SWIPE = "S";
        private const string ENTRY_TYPE_CONTACTLESS = "C";
        private const string ENTRY_TYPE_EMV = "D";
        private const string ENTRY_TYPE_TOKEN = "K";
        private const string ENTRY_TYPE_MANUAL = "N";

        /// <summary>
        /// TRAN_RESULT_SUCCESS is the transaction-result argument passed on every charge,
        /// card-info, tokenize and batch call in this class.
        /// </summary>
        private const string TRAN_RESULT_SUCCESS = "S";
        private const string TRAN_RESULT_CANCELLED = "C";

        /// <summary>
        /// Prepended to the configured serial number to form the card-present terminal serial sent
        /// to the service. For example, MAGTEK_SERIAL_NUMBER_PREFIX followed by a configured
        /// "12345" gives "K3MT12345".
        /// </summary>
        private const string MAGTEK_SERIAL_NUMBER_PREFIX = "K3MT";
        private const string IDTECH_SERIAL_NUMBER_PREFIX = "K3IDT";
        private const string INGENICO_SERIAL_NUMBER_PREFIX = "K3IG";

        /// <summary>
        /// Attribute strings sent as the last argument of the charge calls, chosen by
        /// transaction.Offline.
        /// </summary>
        private const string TRAN_ATTR_OFFLINE_FALSE = "offline=false";
        private const string TRAN_ATTR_OFFLINE_TRUE = "offline=true";

        /// <summary>
        /// Stays empty unless the reader reports one of the two manufacturer names handled in
        /// GettingSerialNumber. In that case the card-present terminal serial is just the
        /// configured serial with nothing in front.
        /// </summary>
        private string serialNumberPrefix;
        /// <summary>
        /// Serial number reported by the reader. It stays null until GettingSerialNumber matches a
        /// manufacturer, and only ProcessUpdates compares it with the configured value.
        /// </summary>
        private string serialNumber;
        /// <summary>
        /// Integer value of a CardReaderType, sent as the reader-type argument of the encrypted
        /// calls. It keeps the int default of 0 if the manufacturer is not matched.
        /// </summary>
        private int ReaderType;

        private static TaskScheduler scheduler = TaskScheduler.Default;

        /// <summary>
        /// The card reader. It is queried for manufacturer and serial at construction and again on
        /// every background update cycle.
        /// </summary>
        private iCardReader msr;
        /// <summary>
        /// OnAuthorizationFailure is called when the service reports an authentication failure or
        /// an unexpected update result. Its return value is what gets passed to logger.Error.
        /// </summary>
        private iCreditHandlerService creditHandlerService;
        public string StoredValueName { get; private set; }

        #region constructor
        /// <summary>
        /// Order matters here. The dependencies are stored first, then the reader fields are
        /// filled, then startup is logged, and the background loop is launched last so it starts
        /// with the fields already set. The constructor returns at once; the loop itself waits one
        /// second before its first poll.
        /// </summary>
        public ELBENEX(iCardReader msr, iCreditHandlerService creditHandlerService, iConfigurationService configurationService)
        {
            this.msr = msr;
            this.creditHandlerService = creditHandlerService;
            this.configurationService = configurationService;
            this.serialNumberPrefix = string.Empty;
            // Runs before the log line so the logged prefix is already known. The logged serial
            // comes from msr.GetSerialNumber() directly, not from the serialNumber field.
            this.GettingSerialNumber();

            logger.Info($"CreditHandlerClient ELBENEX starting up Setting Up { this.serialNumberPrefix + msr.GetSerialNumber() }");

            // Read once here, so a later configuration change to this setting is not seen by this
            // instance.
            StoredValueName = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_STOREDVALUENAME);

            // LongRunning on the default scheduler asks for a dedicated thread, so the daily
            // sleeps in ProcessUpdates do not hold a thread-pool worker. Passing cts.Token means
            // the task never starts if the token is already cancelled.
            Task.Factory.StartNew(() => { ProcessUpdates(); }, cts.Token, TaskCreationOptions.LongRunning, scheduler);
        }
        #endregion constructor

        /// <summary>
        /// Sets serialNumber, serialNumberPrefix and ReaderType together from the reader's
        /// manufacturer name. Any other name, including null, leaves all three as they were.
        /// </summary>
        private void GettingSerialNumber()
        {
            string mfg = msr.GetManufacturer();

            // The match is exact and case-sensitive against the two literal manufacturer names.
            switch (mfg)
            {
                case "Ingenico":
                    // The first manufacturer case takes its serial from GetMfgSerialNumber. The
                    // second case below uses GetSerialNumber.
                    serialNumber = msr.GetMfgSerialNumber();
                    serialNumberPrefix = INGENICO_SERIAL_NUMBER_PREFIX;
                    ReaderType = (int)CardReaderType.CARD_READER_INGENICO_TELIUM;
                    break;
                case "Magtek":
                    serialNumber = msr.GetSerialNumber();
                    serialNumberPrefix = MAGTEK_SERIAL_NUMBER_PREFIX;
                    ReaderType = (int)CardReaderType.CARD_READER_MAGTEK_MAGNESAFE;
                    break;
            }
            
        }

        #region private
        /// <summary>
        /// Builds a new SOAP client for the chosen terminal profile on every call, with endpoint,
        /// username, password and client certificate all taken from configuration. It returns null
        /// for an unknown terminal type or if constructing the client throws. If a later step
        /// throws, it returns the client already created, with only the credentials set before the
        /// failure. Callers use ?. on the result, so a null client gives a null response, and an
        /// exception follows no later than the read of response.returnCode.
        /// </summary>
        public EPortConnectService.ec2PortTypeClient GetClient(ELBENEXTerminalType terminalType)
        {
            EPortConnectService.ec2PortTypeClient client = null;
            try
            {
                // The buffer and message size limits are raised to Int32.MaxValue so large
                // responses are not rejected by the default WCF quotas.
                var httpsTransportBindingElement = new HttpsTransportBindingElement();
                httpsTransportBindingElement.MaxBufferSize = Int32.MaxValue;
                httpsTransportBindingElement.MaxReceivedMessageSize = Int32.MaxValue;

                var mtomMessageEncodingBindingElement = new MtomMessageEncodingBindingElement();
                // The service is reached with MTOM encoding and SOAP 1.2. Both binding elements
                // must agree with the service endpoint, or calls fail at the protocol level.
                mtomMessageEncodingBindingElement.MessageVersion = MessageVersion.Soap12;

                // Binding element order matters in WCF: the encoder must come before the
                // transport, which must be last.
                var customBinding = new CustomBinding(new BindingElement[]
                    {
                        mtomMessageEncodingBindingElement,
                        httpsTransportBindingElement
                    });

                // ServicePointManager.SecurityProtocol is a process-wide static. Setting it here
                // limits every later HTTPS connection in the process to TLS 1.2, not only this
                // client's connections.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                switch (terminalType)
                {
                    case ELBENEXTerminalType.CARDSWIPE_PROXIMITY:
                        {
                            client = new EPortConnectService.ec2PortTypeClient(customBinding, 
                                new EndpointAddress(configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_URI)));
                            client.ClientCredentials.UserName.UserName = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_USERNAME);
                            client.ClientCredentials.UserName.Password = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_PASSWORD);
                            // The certificate is built from the UTF-8 bytes of the token setting,
                            // so that setting must hold certificate data this X509Certificate2
                            // constructor accepts. Otherwise the constructor throws, the catch
                            // below logs it, and the client is returned without a certificate.
                            client.ClientCredentials.ClientCertificate.Certificate =
                                new System.Security.Cryptography.X509Certificates.X509Certificate2(Encoding.UTF8.GetBytes(configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_TOKEN)));
                        }
                        break;
                    case ELBENEXTerminalType.ECOMMERCE:
                        {
                            client = new EPortConnectService.ec2PortTypeClient(customBinding, 
                                new EndpointAddress(configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_ECOMMERCE_URI)));
                            client.ClientCredentials.UserName.UserName = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_ECOMMERCE_USERNAME);
                            client.ClientCredentials.UserName.Password = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_ECOMMERCE_PASSWORD);
                            client.ClientCredentials.ClientCertificate.Certificate = 
                                new System.Security.Cryptography.X509Certificates.X509Certificate2(Encoding.UTF8.GetBytes(configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_ECOMMERCE_TOKEN)));
                        }
                        break;
                    // Leaves client null, so callers end up with a null response.
                    default:
                        logger.Error("Unknown ELBENEX terminal type");
                        break;
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "An unhandled exception has occurred while Creating ELBENEX client");
            }
            return client;
        }

        #endregion private

        #region iCreditHandlerClient imple
        /// <summary>
        /// Background poll that asks the service for pending updates on each terminal profile about
        /// once a day. When the reader's serial differs from configuration, it saves the reader's
        /// serial. When a response carries a new password, it saves that too. Each profile has its
        /// own try block, so a failure on one still lets the other run in the same cycle.
        /// </summary>
        public void ProcessUpdates()
        {
            // Waits one second before the first poll, or less if cts is cancelled in the meantime.
            this.cts.Token.WaitHandle.WaitOne(new TimeSpan(0, 0, 1));
            while (!this.cts.IsCancellationRequested)
            {
                // CARDSWIPE_PROXIMITY
                try
                {
                    // Reads the reader again each cycle, so a replaced reader's manufacturer,
                    // prefix and serial are picked up without a restart.
                    GettingSerialNumber();

                    var configSerialNumber = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_SERIALNUMBER);
                    // The reader's value wins whenever it is non-empty and differs. For example, a
                    // configured "100" and a reader serial of "200" cause "200" to be saved and
                    // used for this poll. An empty or null reader serial keeps the configured one.
                    if (!string.IsNullOrEmpty(serialNumber) && configSerialNumber != serialNumber)
                    {
                        logger.Warn("ELBENEX CARDSWIPE_PROXIMITY S/N changed " + configSerialNumber + "->" + serialNumber);
                        configSerialNumber = serialNumber;
                        configurationService.SaveToDB(SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_SERIALNUMBER, serialNumber);
                    }
                    var username = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_USERNAME);
                    var password = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_PASSWORD);

                    // Skips the call and logs an error unless username, password and the
                    // configured serial number are all present.
                    if (!string.IsNullOrEmpty(username) && !String.IsNullOrEmpty(password) && !String.IsNullOrEmpty(configSerialNumber))
                    {                    
                        // The terminal serial is the prefix plus the configured serial, built the
                        // same way as in the card-present transaction handlers. The numeric and
                        // empty-string arguments are passed to processUpdates unchanged.
                        var response = GetClient(ELBENEXTerminalType.CARDSWIPE_PROXIMITY)
                            .processUpdates(username, password, serialNumberPrefix + configSerialNumber, 0, 2, string.Empty, string.Empty, string.Empty);
                        
                        // Only RES_OK_NO_UPDATE counts as a normal result here. Any other code,
                        // including ones that report an update, goes through
                        // OnAuthorizationFailure.
                        if (response.returnCode != (int)ELBENEXReturnCodeType.RES_OK_NO_UPDATE)
                        {
                            logger.Error(creditHandlerService.OnAuthorizationFailure(string.Format("Process Updates: Failure return code = {0}({1}), message = {2}, terminal = {3}",
                                (ELBENEXReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber)));

                        }

                        else
                        {
                            logger.Info(string.Format("Process Updates: return code = {0}({1}), message = {2}, terminal = {3}",
                                (ELBENEXReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber));

                        }
                        // A non-empty newPassword is saved whatever the return code was. Only the
                        // password setting is written; the username is kept.
                        if (!string.IsNullOrEmpty(response.newPassword))
                        {
                            logger.Info("ELBENEX ProcessUpdates New Username/Password Detected on CARDSWIPE_PROXIMITY:" + configSerialNumber + " - updating config");
                            if (!string.IsNullOrEmpty(response.newPassword))
                            {
                                configurationService.SaveToDB(SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_PASSWORD, response.newPassword);
                            }
                        }
                    }
                    else
                    {
                        logger.Error("Missing required fields in ELBENEX CARDSWIPE_PROXIMITY for ProcessUpdates");
                    }
                }
                catch (Exception e)
                {
                    logger.Error(e, "An unhandled exception occurred in ELBENEX CARDSWIPE_PROXIMITY ProcessUpdates");
                }

                // ECOMMERCE
                {
                    try
                    {
                        var username = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_ECOMMERCE_USERNAME);
                        var password = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_ECOMMERCE_PASSWORD);
                        // This local variable hides the serialNumber field inside this block. The
                        // ECOMMERCE serial comes only from configuration and is sent without a
                        // prefix.
                        var serialNumber = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_ECOMMERCE_SERIALNUMBER);

                        if (!string.IsNullOrEmpty(username) && !String.IsNullOrEmpty(password) && !String.IsNullOrEmpty(serialNumber))
                        {                    
                            var response = GetClient(ELBENEXTerminalType.ECOMMERCE)
                                .processUpdates(username, password, serialNumber, 0, 2, string.Empty, string.Empty, string.Empty);
                            if (response.returnCode != (int)ELBENEXReturnCodeType.RES_OK_NO_UPDATE)
                            {
                                logger.Error(creditHandlerService.OnAuthorizationFailure(string.Format("Process Updates: Failure return code = {0}({1}), message = {2}, terminal = {3}",
                                    (ELBENEXReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber)));
                            }
                            else
                            {
                                logger.Info(string.Format("Process Updates: return code = {0}({1}), message = {2}, terminal = {3}",
                                    (ELBENEXReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber));
                            }
                            // As for the card-present profile, a rotated password is stored under
                            // the ECOMMERCE password setting.
                            if (!string.IsNullOrEmpty(response.newPassword))
                            {
                                logger.Info("ELBENEX ProcessUpdates New Username/Password Detected on ECOMMERCE:" + serialNumber + " - updating config");
                                if (!string.IsNullOrEmpty(response.newPassword))
                                {
                                    configurationService.SaveToDB(SettingNames.CREDITHANDLER_ELBENEX_ECOMMERCE_PASSWORD, response.newPassword);
                                }
                            }
                        }
                        else
                        {
                            logger.Error("Missing required fields in ELBENEX ECOMMERCE for ProcessUpdates");
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "An unhandled exception occurred in ELBENEX ECOMMERCE ProcessUpdates");
                    }
                }
                // Sleeps one day between cycles. Cancelling cts ends the wait early, and the while
                // condition then stops the loop.
                this.cts.Token.WaitHandle.WaitOne(new TimeSpan(1, 0, 0, 0));
            }
        }

        /// <summary>
        /// Balance inquiry. CARD transactions use the encrypted stored-value swipe on the
        /// card-present terminal, and TOKEN transactions use the saved token on the ECOMMERCE
        /// terminal. On success it fills StoredValueInfo with card id, balance, the service
        /// attributes and consumerId, and sets SUCCESS. On a service failure, a missing swipe or
        /// token, or an unknown method, it sets FAILURE. Every handled path ends with SaveToDb.
        /// </summary>
        public void GetAccountInfo(TransactionDto transaction)
        {
            try
            {
                logger.Info($"ELBENEX GetAccountInfo: Transaction: {transaction.TransactionId} Attempt: {transaction.NumberOfAttempts}");

                switch (transaction.TransactionMethod)
                {
                    case TransactionMethod.CARD:
                        {
                            // Only a swipe already classified as STORED_VALUE by GetCardDataType
                            // is used. A loyalty-only swipe ends in the null-card branch.
                            var cardData = transaction.CardSwipes.Where(cd => cd.CardType == CardType.STORED_VALUE).FirstOrDefault();
                            if (cardData != null)
                            {
                                var client = GetClient(ELBENEXTerminalType.CARDSWIPE_PROXIMITY);
                                var storedValueCard = cardData;

                                var configSerialNumber = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_SERIALNUMBER);
                                var username = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_USERNAME);
                                var password = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_PASSWORD);
                                // The serial sent to the service is the reader prefix plus the
                                // configured serial, for example an empty prefix plus "100" gives
                                // "100".
                                var elbenexSerialNumber = serialNumberPrefix + configSerialNumber;


                                // TransactionData keeps a readable description of the request.
                                // Username and password appear only as literal words, and the
                                // track data and key serial number appear as expression text, not
                                // values.
                                transaction.TransactionData = string.Format($@"EPortConnectService.getCardInfoEncrypted(Username, Password, {elbenexSerialNumber}, {(CardReaderType)ReaderType}, { storedValueCard?.Track2.Length ?? 0 }, storedValueCard?.Track2, storedValueCard?.KeySerialNumber, TRAN_RESULT_SUCCESS, string.Empty);");
                                var response = client?.getCardInfoEncrypted(username, password, elbenexSerialNumber, ReaderType, storedValueCard?.Track2.Length ?? 0, storedValueCard?.Track2, 
                                    storedValueCard?.KeySerialNumber, TRAN_RESULT_SUCCESS, string.Empty);

                                // Results are appended rather than replaced, so a transaction's
                                // TransactionResult keeps the XML of every response across
                                // attempts.
                                transaction.TransactionResult += response.ToXml();

                                if (response.returnCode != (int)ELBENEXReturnCodeType.RES_SUCCESS)
                                {
                                    // Authentication failure is recognised only by RES_FAILED
                                    // together with this exact message text. Any other wording
                                    // goes to the plain error branch.
                                    if (response.returnCode == (int)ELBENEXReturnCodeType.RES_FAILED && response.returnMessage == "Authentication failure")
                                    {
                                        logger.Error(creditHandlerService.OnAuthorizationFailure(string.Format("GetAccountInfo getCardInfoEncrypted: {0}({1}) {2}, terminal = {3}",
                                            (ELBENEXReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber)));
                                    }
                                    else
                                    {
                                        logger.Error(string.Format("GetAccountInfo getCardInfoEncrypted: ReturnCode Failure = {0}({1}), message = {2}, terminal = {3}",
                                            (ELBENEXReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber));
                                    }
                                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                }
                                else
                                {
                                    logger.Info(string.Format("GetAccountInfo getCardInfoEncrypted: ReturnCode Success = {0}({1}), message = {2}, terminal = {3}",
                                        (ELBENEXReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber));

                                    // The balance is converted with ToCurrency from the response's
                                    // balanceAmount. The attributes dictionary comes from the
                                    // response attributes and gets consumerId added next, which
                                    // Reload later reads by that key.
                                    transaction.StoredValueInfo = new AccountInfo()
                                    {
                                        AccountId = response.cardId.ToString(),
                                        Balance = response.balanceAmount.ToCurrency(),
                                        Attributes = response.attributes.ELBENEXAttributesToDictionary()
                                    };
                                    // Reload parses this value with int.Parse, so it must hold the
                                    // numeric consumer id from this response.
                                    transaction.StoredValueInfo.Attributes.Add("consumerId", response.consumerId.ToString());
                                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                                }
                            }
                            else
                            {
                                logger.Error("ELBENEX GetCardInfo was passed an null card swipe");
                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            }
                            // Saved on both the success and the failure path of the CARD case.
                            transaction.SaveToDb();
                        }
                        break;
                    case TransactionMethod.TOKEN:
                        {
                            if (transaction.Token != null)
                            {
                                var elbenexCardToken = transaction.Token.ToELBENEXCardToken();
                                // The service expects card id and token joined by a pipe. For
                                // example, CardId "42" and Token "A1B2" give "42|A1B2".
                                var token = elbenexCardToken.CardId + "|" + elbenexCardToken.Token;
                                var client = GetClient(ELBENEXTerminalType.ECOMMERCE);

                                var username = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_ECOMMERCE_USERNAME);
                                var password = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_ECOMMERCE_PASSWORD);
                                var serialNumber = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_ECOMMERCE_SERIALNUMBER);

                                // The description records TokenIdentity instead of the token
                                // value.
                                transaction.TransactionData = string.Format($"EPortConnectService.getCardInfoPlain(Username, Password, {serialNumber}, ID# {transaction.TokenIdentity}, ENTRY_TYPE_TOKEN, string.Empty");
                                var response = client?.getCardInfoPlain(username, password, serialNumber, token, ENTRY_TYPE_TOKEN, string.Empty);

                                transaction.TransactionResult += response.ToXml();

                                if (response.returnCode != (int)ELBENEXReturnCodeType.RES_SUCCESS)
                                {
                                    if (response.returnCode == (int)ELBENEXReturnCodeType.RES_FAILED && response.returnMessage == "Authentication failure")
                                    {
                                        logger.Error(creditHandlerService.OnAuthorizationFailure(string.Format("GetAccountInfo getCardInfoPlain: {0}({1}) {2}, terminal = {3}",
                                            (ELBENEXReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber)));
                                    }
                                    else
                                    {
                                        logger.Error(string.Format("GetAccountInfo getCardInfoPlain: ReturnCode Failure = {0}({1}), message = {2}, terminal = {3}",
                                            (ELBENEXReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber));
                                    }
                                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                }
                                else
                                {
                                    logger.Info(string.Format("GetAccountInfo getCardInfoPlain: ReturnCode Success = {0}({1}), message = {2}, terminal = {3}",
                                        (ELBENEXReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber));

                                    transaction.StoredValueInfo = new AccountInfo()
                                    {
                                        AccountId = response.cardId.ToString(),
                                        Balance = response.balanceAmount.ToCurrency(),
                                        Attributes = response.attributes.ELBENEXAttributesToDictionary()
                                    };
                                    transaction.StoredValueInfo.Attributes.Add("consumerId", response.consumerId.ToString());
                                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                                }
                            }
                            else
                            {
                                logger.Error($"ELBENEX GetCardInfo was passed an null transaction Token (ID:{transaction.TokenIdentity})");
                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            }
                            transaction.SaveToDb();
                        }
                        break;
                    // Methods other than CARD and TOKEN are rejected and saved as FAILURE.
                    default:
                        logger.Error($"ELBENEX GetAccountInfo was passed an invalid TransactionMethod ({transaction.TransactionMethod})");
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        transaction.SaveToDb();
                        break;
                }
            }
            catch(Exception ex)
            {
                logger.Error(ex, $"ELBENEX an unhandled exception has occurred while trying to GetCardInfo on Transaction:{transaction.TransactionId}");
            }
        }
        
        /// <summary>
        /// Purchase. CARD transactions charge the first swipe on the card-present terminal, using
        /// EMV tag data when present and encrypted track 2 otherwise, and TOKEN transactions charge
        /// the saved token on the ECOMMERCE terminal. A failure carrying ACTION_1_TRUE and a
        /// nonzero newTranId is retried by calling CreditSale again with that id. Success stores
        /// account id, attributes and the adjusted balance, then saves sales and the transaction.
        /// Any exception marks the transaction FAILURE and saves it.
        /// </summary>
        public void CreditSale(TransactionDto transaction)
        {
            try
            {
                // Computed before the switch, and computed again in each retried call.
                var elbenexTransactionId = transaction.GetELBENEXTransactionID();
                logger.Info($"ELBENEX CreditSale: Transaction: {transaction.TransactionId} {transaction.TransactionMethod.ToString()} Attempt: {transaction.NumberOfAttempts}");

                switch (transaction.TransactionMethod)
                {
                    case TransactionMethod.CARD:
                        {
                            var client = GetClient(ELBENEXTerminalType.CARDSWIPE_PROXIMITY);

                            var configSerialNumber = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_SERIALNUMBER);
                            var username = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_USERNAME);
                            var password = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_PASSWORD);
                            var elbenexSerialNumber = serialNumberPrefix + configSerialNumber;

                            // GetGrandTotal is converted with ToIntegerCurrency, the integer
                            // amount form sent to the service. The same amount is reused on a
                            // retry.
                            var amount = (transaction.GetGrandTotal()).ToIntegerCurrency();

                            // Takes the first swipe of any card type, unlike GetAccountInfo and
                            // Reload, which filter by CardType.
                            var cardData = transaction.CardSwipes.FirstOrDefault();
                            if (cardData != null)
                            {
                                
                                // This string is only for the TransactionData description. The
                                // call itself picks between the two TRAN_ATTR_OFFLINE constants.
                                var offlineString = transaction.Offline ? "TRAN_ATTR_OFFLINE_TRUE ('offline=true')" : "TRAN_ATTR_OFFLINE_FALSE (offline=false)";

                                EPortConnectService.EC2AuthResponse response = null;
                                // Non-empty EmvTags select the EMV request. Otherwise Track2 is
                                // sent as a swipe, and in that case Track2 must be non-null or its
                                // Length throws.
                                if (!string.IsNullOrEmpty(cardData.EmvTags))
                                {
                                    transaction.TransactionData = string.Format(
                                        $@"EPortConnectService.chargeEncryptedRequest({username}, password, {elbenexSerialNumber}, {elbenexTransactionId}, {amount}, {(CardReaderType)ReaderType}, {cardData.EmvTags.Length}, {cardData.EmvTags}, {cardData.KeySerialNumber}, ENTRY_TYPE_EMV ('D'), TRAN_RESULT_SUCCESS ('S'), string.Empty, {offlineString});"
                                    );
                                    // Writes the request description to the console as well as to
                                    // TransactionData.
                                    Console.WriteLine(transaction.TransactionData);
                                    // The EMV request sends the tag string and its length,
                                    // cardData.KeyTransmissionBlock and ENTRY_TYPE_EMV.
                                    response = client?.chargeEncrypted(username, password, elbenexSerialNumber, elbenexTransactionId, 
                                        amount, ReaderType, cardData.EmvTags.Length, cardData.EmvTags, cardData.KeyTransmissionBlock, ENTRY_TYPE_EMV, TRAN_RESULT_SUCCESS, string.Empty, transaction.Offline ? TRAN_ATTR_OFFLINE_TRUE : TRAN_ATTR_OFFLINE_FALSE);
                                }
                                else {
                                    transaction.TransactionData = string.Format(
                                        $@"EPortConnectService.chargeEncryptedRequest({username}, password, {elbenexSerialNumber}, {elbenexTransactionId}, {amount}, {(CardReaderType)ReaderType}, {cardData.Track2.Length}, cardData.Track2, cardData.KeySerialNumber, ENTRY_TYPE_SWIPE ('S'), TRAN_RESULT_SUCCESS ('S'), string.Empty, {offlineString});"
                                    );
                                    // The swipe request sends Track2 and its length,
                                    // cardData.KeySerialNumber and ENTRY_TYPE_SWIPE.
                                    response = client?.chargeEncrypted(username, password, elbenexSerialNumber, elbenexTransactionId,
                                        amount, ReaderType, cardData.Track2.Length, cardData.Track2, cardData.KeySerialNumber, ENTRY_TYPE_SWIPE, TRAN_RESULT_SUCCESS, string.Empty, transaction.Offline ? TRAN_ATTR_OFFLINE_TRUE : TRAN_ATTR_OFFLINE_FALSE);
                                }

                                transaction.TransactionResult += response.ToXml();

                                if (response.returnCode != (int)ELBENEXReturnCodeType.RES_SUCCESS)
                                {
                                    // The retry replaces TransactionId with newTranId and calls
                                    // CreditSale again. This frame sets no status; the nested call
                                    // does the saving. There is no depth limit, so retries
                                    // continue as long as each response carries ACTION_1_TRUE with
                                    // a nonzero newTranId.
                                    if(response.actionCode== (int)ELBENEXActionCodeType.ACTION_1_TRUE && response.newTranId != 0)
                                    {
                                        logger.Info($"ELBENEX actionCode set to 1/TRUE - New transactionId detected, attempting retry using TransactionId: {response.newTranId}");
                                        transaction.TransactionId = response.newTranId.ToString();
                                        CreditSale(transaction);
                                    }
                                    else if (response.returnCode == (int)ELBENEXReturnCodeType.RES_FAILED && response.returnMessage == "Authentication failure")
                                    {
                                        logger.Error(creditHandlerService.OnAuthorizationFailure(string.Format("CreditSale chargeEncrypted: {0}({1}) {2}, terminal = {3}",
                                            (ELBENEXReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber)));
                                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                        transaction.SaveToDb();
                                    }
                                    else
                                    {
                                        logger.Error(string.Format("CreditSale chargeEncrypted: ReturnCode Failure {0}({1}) {2}", 
                                            (ELBENEXReturnCodeType)response.returnCode, response.returnCode, response.returnMessage));

                                        // Checking for this now so we can transition over to cash management mode
                                        transaction.StoredValueInfo = new AccountInfo() { AccountId = response.cardId.ToString() };
                                        // The check runs against the whole accumulated
                                        // TransactionResult, so the replenish message from any
                                        // earlier response on this transaction also sets
                                        // InsufficientFunds.
                                        if (transaction.TransactionResult.Contains("Please replenish your MORE card"))
                                        {
                                            transaction.InsufficientFunds = true;
                                        }
                                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                        transaction.SaveToDb();
                                    }
                                }
                                else
                                {
                                    logger.Info(string.Format("CreditSale chargeEncrypted: ReturnCode Success = {0}({1}) {2}, terminal = {3}",
                                        (ELBENEXReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber));

                                    // Unlike GetAccountInfo, the balance here does not come from a
                                    // response field. It comes from the adjustedBalanceAmount
                                    // attribute.
                                    transaction.StoredValueInfo = new AccountInfo() {
                                        AccountId = response.cardId.ToString(),
                                        Attributes = response.attributes.ELBENEXAttributesToDictionary()
                                    };

                                    var adjustedBalanceAmount = "0";
                                    // TryGetValue overwrites the "0" starting value, so when the
                                    // attribute is missing Balance stays unset. When present, the
                                    // value must parse as a long or the outer catch records
                                    // FAILURE.
                                    if (transaction.StoredValueInfo.Attributes.TryGetValue("adjustedBalanceAmount", out adjustedBalanceAmount))
                                    {
                                        transaction.StoredValueInfo.Balance = (long.Parse(adjustedBalanceAmount)).ToCurrency();
                                    }
                                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                                    // Sales rows are written before the transaction itself, and
                                    // only on success.
                                    transaction.SaveSalesToDB();
                                    transaction.SaveToDb();
                                }
                            }
                            else
                            {
                                logger.Error("ELBENEX CreditSale: Missing CardData - Failed");
                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                transaction.SaveToDb();
                            }
                        }
                        break;
                    case TransactionMethod.TOKEN:
                        {
                            var client = GetClient(ELBENEXTerminalType.ECOMMERCE);

                            var username = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_ECOMMERCE_USERNAME);
                            var password = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_ECOMMERCE_PASSWORD);
                            var serialNumber = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_ECOMMERCE_SERIALNUMBER);

                            var amount = (transaction.GetGrandTotal()).ToIntegerCurrency();

                            if (transaction.Token != null)
                            {
                                var elbenexCardToken = transaction.Token.ToELBENEXCardToken();
                                // Here the actual attribute string is used, both in the
                                // description and in the request.
                                var offlineString = transaction.Offline ? TRAN_ATTR_OFFLINE_TRUE : TRAN_ATTR_OFFLINE_FALSE;
                                // The description formats the amount with the "c" currency format
                                // of the current culture. The request itself sends the integer
                                // amount.
                                transaction.TransactionData = string.Format($@"EPortConnectService.chargePlain(Username, Password, {serialNumber}, {elbenexTransactionId}, {amount.ToCurrency().ToString("c")}, ID# {transaction.TokenIdentity}, ENTRY_TYPE_TOKEN, TRAN_RESULT_SUCCESS, string.Empty, {offlineString});");
                                // The token argument is card id and token joined by a pipe, the
                                // same form used for balance lookups.
                                var response = client?.chargePlain(username, password, serialNumber, elbenexTransactionId, amount, elbenexCardToken.CardId + "|" + elbenexCardToken.Token, ENTRY_TYPE_TOKEN, TRAN_RESULT_SUCCESS, string.Empty, offlineString);

                                transaction.TransactionResult += response.ToXml();

                                if (response.returnCode != (int)ELBENEXReturnCodeType.RES_SUCCESS)
                                {
                                    if(response.actionCode == (int)ELBENEXActionCodeType.ACTION_1_TRUE && response.newTranId != 0)
                                    {
                                        logger.Info($"ELBENEX actionCode set to 1/TRUE - New transactionId detected, attempting retry using TransactionId: {response.newTranId}");
                                        transaction.TransactionId = response.newTranId.ToString();
                                        CreditSale(transaction);
                                    }
                                    else if (response.returnCode == (int)ELBENEXReturnCodeType.RES_FAILED && response.returnMessage == "Authentication failure")
                                    {
                                        logger.Error(creditHandlerService.OnAuthorizationFailure(string.Format("CreditSale chargeEncrypted: {0}({1}) {2}, terminal = {3}",
                                            (ELBENEXReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber)));
                                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                        transaction.SaveToDb();
                                    }
                                    else
                                    {
                                        // The same plain-failure handling as the CARD path: card
                                        // id only, the InsufficientFunds check on the accumulated
                                        // results, then FAILURE and save.
                                        logger.Error(string.Format("CreditSale chargeEncrypted: ReturnCode Failure {0}({1}) {2}", (ELBENEXReturnCodeType)response.returnCode, response.returnCode, response.returnMessage));

                                        // Checking for this now so we can transition over to cash management mode
                                        transaction.StoredValueInfo = new AccountInfo() { AccountId = response.cardId.ToString() };
                                        if (transaction.TransactionResult.Contains("Please replenish your MORE card"))
                                        {
                                            transaction.InsufficientFunds = true;
                                        }

                                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                        transaction.SaveToDb();
                                    }
                                }
                                else
                                {
                                    logger.Info(string.Format("Authorize Purchase: return code = {0}({1}), message = {2}, terminal = {3}",
                                        (ELBENEXReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber));

                                    transaction.StoredValueInfo = new AccountInfo()
                                    {
                                        AccountId = response.cardId.ToString(),
                                        Attributes = response.attributes.ELBENEXAttributesToDictionary()
                                    };

                                    var adjustedBalanceAmount = "0";
                                    if (transaction.StoredValueInfo.Attributes.TryGetValue("adjustedBalanceAmount", out adjustedBalanceAmount))
                                    {
                                        transaction.StoredValueInfo.Balance = (long.Parse(adjustedBalanceAmount)).ToCurrency();
                                    }
                                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                                    transaction.SaveSalesToDB();
                                    transaction.SaveToDb();
                                }
                            }
                            else
                            {
                                logger.Error("CreditSale Sale: Missing Token - Failure");
                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                transaction.SaveToDb();
                            }
                        }
                        break;
                    default:
                        logger.Error($"CreditSale - Failure - Unknown TransactionMethod {transaction.TransactionMethod}");
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        transaction.SaveToDb();
                        break;
                }
            }
            catch(Exception ex)
            {
                logger.Error(ex, $"ELBENEX an unhandled exception has occurred while trying to ChargeEncrypted on Transaction:{transaction.TransactionId}");
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                transaction.SaveToDb();
            }

            
        }

        /// <summary>
        /// Adds stored value to an account. CARD and TOKEN reload through replenishEncrypted using
        /// the LOYALTY swipe, with account id and consumerId taken from StoredValueInfo. CASH
        /// reloads through replenishCash and first looks up account id and consumerId from the
        /// STORED_VALUE swipe when either is missing. Success sets the new balance, writes reload
        /// rows and sets SUCCESS.
        /// </summary>
        public void Reload(TransactionDto transaction)
        {
            try
            {
                var elbenexTransactionId = transaction.GetELBENEXTransactionID();
                logger.Info($"ELBENEX Reload - Transaction: {transaction.TransactionId} {transaction.TransactionMethod.ToString()} Attempt: {transaction.NumberOfAttempts}");

                // Client and card-present settings are prepared once before the switch, for every
                // transaction method. The CASH branch builds a second client.
                var client = GetClient(ELBENEXTerminalType.CARDSWIPE_PROXIMITY);

                var configSerialNumber = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_SERIALNUMBER);
                var username = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_USERNAME);
                var password = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_PASSWORD);
                var elbenexSerialNumber = serialNumberPrefix + configSerialNumber;

                switch (transaction.TransactionMethod)
                {
                    case TransactionMethod.CARD:
                    case TransactionMethod.TOKEN:
                        {
                            if (transaction.StoredValueInfo != null)
                            {
                                // The reload is recorded as a Sale with a single line item at
                                // ReloadAmount and payment type OTHER. The Sale is set before the
                                // call, so it is in place whatever the service answers.
                                transaction.Sale = new Sale {
                                    TransactionDate = DateTime.Now,
                                    PaymentTypeId = PaymentTypes.OTHER,
                                    GrandTotal = transaction.ReloadAmount,
                                    SaleItems = new List<SaleItem> { new SaleItem { Price = transaction.ReloadAmount, Quantity = 1, ProductName = "ELBENEX - More Card Reload", ProductCode = "MoreCardReload" } }
                                };

                                // A LOYALTY swipe is required even though StoredValueInfo
                                // identifies the account. Without one, this branch fails with the
                                // stored-value-type message.
                                var cardData = transaction.CardSwipes.Where(x => x.CardType == CardType.LOYALTY).FirstOrDefault();
                                if (cardData != null)
                                {
                                    var entryType = cardData.Contactless ? "ENTRY_TYPE_CONTACTLESS" : "ENTRY_TYPE_SWIPE";
                                    transaction.TransactionData = string.Format(
                                        $@"EPortConnectService.replenishEncrypted(Username, Password, {elbenexSerialNumber}, {elbenexTransactionId}, {transaction.ReloadAmount.ToIntegerCurrency()}, {(CardReaderType)ReaderType}, {cardData?.Track2.Length ?? 0}, cardData?.Track2, cardData?.KeySerialNumber, {entryType}, {transaction.StoredValueInfo.AccountId}, {transaction.StoredValueInfo.Attributes["consumerId"]}, string.Empty);");
                                    // The account id and consumerId must be numeric for int.Parse.
                                    // A missing consumerId key throws KeyNotFoundException,
                                    // already while the description is built. Either error lands
                                    // in the outer catch as FAILURE.
                                    var response = client?.replenishEncrypted(username, password, elbenexSerialNumber, elbenexTransactionId, transaction.ReloadAmount.ToIntegerCurrency(), 
                                        ReaderType, cardData?.Track2.Length ?? 0, cardData?.Track2, cardData?.KeySerialNumber,
                                        cardData.Contactless ? ENTRY_TYPE_CONTACTLESS : ENTRY_TYPE_SWIPE, int.Parse(transaction.StoredValueInfo.AccountId), int.Parse(transaction.StoredValueInfo.Attributes["consumerId"]), string.Empty);

                                    transaction.TransactionResult += response.ToXml();

                                    if (response.returnCode != (int)ELBENEXReturnCodeType.RES_SUCCESS)
                                    {
                                        if (response.actionCode == (int)ELBENEXActionCodeType.ACTION_1_TRUE && response.newTranId != 0)
                                        {
                                            logger.Info($"ELBENEX Reload - ActionCode set to 1/TRUE - New transactionId detected, attempting retry using TransactionId: {response.newTranId}");
                                            transaction.TransactionId = response.newTranId.ToString();
                                            // This retry recurses into Reload the same way
                                            // CreditSale does. The SaveToDb after the if-chain
                                            // still runs in this frame once the nested call
                                            // returns.
                                            Reload(transaction);
                                        }
                                        else if (response.returnCode == (int)ELBENEXReturnCodeType.RES_FAILED && response.returnMessage == "Authentication failure")
                                        {
                                            logger.Error(creditHandlerService.OnAuthorizationFailure(string.Format("Reload replenishEncrypted: {0}({1}) {2}, terminal = {3}",
                                                (ELBENEXReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber)));
                                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                        }
                                        else
                                        {
                                            logger.Error(string.Format("Reload replenishEncrypted: ReturnCode Failure {0}({1}) {2}, terminal = {3}", 
                                                (ELBENEXReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber));

                                            // On a plain failure, only AccountId is overwritten
                                            // with the card id from the response. The attributes
                                            // and balance are kept.
                                            transaction.StoredValueInfo.AccountId = response.cardId.ToString();
                                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                        }
                                    }
                                    else
                                    {
                                        logger.Info(string.Format("Reload replenishEncrypted: ReturnCode Success {0}({1}) {2}, terminal = {3}",
                                            (ELBENEXReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber));


                                        // The new balance comes from replenishBalanceAmount, and
                                        // reload rows are written before the transaction is saved
                                        // below.
                                        transaction.StoredValueInfo.Balance = response.replenishBalanceAmount.ToCurrency();
                                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                                        transaction.SaveReloadToDB();
                                    }
                                    // Runs after every response branch of the CARD and TOKEN case,
                                    // including the retry and the authentication-failure branches,
                                    // which do not save by themselves.
                                    transaction.SaveToDb();
                                    
                                }
                                else
                                {
                                    logger.Error("ELBENEX CC Reload - Unable to determine stored value type");
                                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                    transaction.SaveToDb();
                                }
                            }
                            else
                            {
                                logger.Error("ELBENEX CC Reload - Missing Stored Value Info - Failed");
                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                transaction.SaveToDb();
                            }
                        }
                        break;
                    case TransactionMethod.CASH:
                        {
                            if (transaction.StoredValueInfo != null)
                            {
                                // The client from before the switch is replaced by a new
                                // card-present client.
                                client = GetClient(ELBENEXTerminalType.CARDSWIPE_PROXIMITY);

                                var consumerId = string.Empty; 
                                // The || short-circuits. If AccountId is empty, TryGetValue is
                                // never called and consumerId stays string.Empty. If AccountId is
                                // set but the key is missing, TryGetValue sets consumerId to null.
                                // Either way, the value found by the lookup below replaces it.
                                if (string.IsNullOrEmpty(transaction.StoredValueInfo.AccountId) || !transaction.StoredValueInfo.Attributes.TryGetValue("consumerId", out consumerId))
                                {
                                    logger.Warn("ELBENEX Reload Cash - missing required AccountId/ConsumerId - attempting to retreive via call to ELBENEX");
                                    var cardData = transaction.CardSwipes.Where(cd => cd.CardType == CardType.STORED_VALUE).FirstOrDefault();
                                    if (cardData != null)
                                    {
                                        // The return code of this lookup is not checked. Whatever
                                        // cardId and consumerId the response carries are written
                                        // into StoredValueInfo, and a null response throws into
                                        // the outer catch.
                                        var cardInforesponse = client?.getCardInfoEncrypted(username, password, elbenexSerialNumber, ReaderType, cardData?.Track2.Length ?? 0,
                                            cardData?.Track2, cardData?.KeySerialNumber ?? string.Empty, TRAN_RESULT_SUCCESS, string.Empty);
                                        transaction.StoredValueInfo.AccountId = cardInforesponse.cardId.ToString();
                                        transaction.StoredValueInfo.Attributes["consumerId"] = consumerId = cardInforesponse.consumerId.ToString();
                                    }
                                    else
                                    {
                                        logger.Error("ELBENEX Reload Cash - failed retreiving required AccountId/ConsumerId");
                                    }
                                }

                                // If the lookup could not run because there was no stored-value
                                // swipe, consumerId is still empty and the transaction fails with
                                // the stored-value-type message.
                                if (!string.IsNullOrEmpty(transaction.StoredValueInfo.AccountId) && !string.IsNullOrEmpty(consumerId))
                                {
                                    transaction.TransactionData = string.Format(
                                        $@"EPortConnectService.replenishCash(Username, Password, {elbenexSerialNumber}, {elbenexTransactionId}, {transaction.ReloadAmount.ToIntegerCurrency()}, {transaction.StoredValueInfo.AccountId}, {consumerId}, string.Empty);");
                                    // Both ids go through int.Parse, so they must be numeric
                                    // strings. A non-numeric value throws and the outer catch
                                    // marks FAILURE.
                                    var response = client?.replenishCash(username, password, elbenexSerialNumber, elbenexTransactionId,
                                        transaction.ReloadAmount.ToIntegerCurrency(), int.Parse(transaction.StoredValueInfo.AccountId), int.Parse(consumerId), string.Empty);

                                    transaction.TransactionResult += response.ToXml();

                                    if (response.returnCode != (int)ELBENEXReturnCodeType.RES_SUCCESS)
                                    {
                                        if (response.actionCode == (int)ELBENEXActionCodeType.ACTION_1_TRUE && response.newTranId != 0)
                                        {
                                            logger.Info($"ELBENEX actionCode set to 1/TRUE - New transactionId detected, attempting retry using TransactionId: {response.newTranId}");
                                            transaction.TransactionId = response.newTranId.ToString();
                                            Reload(transaction);
                                        }
                                        else if (response.returnCode == (int)ELBENEXReturnCodeType.RES_FAILED && response.returnMessage == "Authentication failure")
                                        {
                                            logger.Error(creditHandlerService.OnAuthorizationFailure(string.Format("Reload replenishEncrypted: {0}({1}) {2}, terminal = {3}",
                                                (ELBENEXReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber)));
                                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                        }
                                        else if(response.returnCode == (int)ELBENEXReturnCodeType.RES_FAILED && response.returnMessage == "Temporary processing issue Please try again")
                                        {
                                            logger.Warn($"ELBENEX Temporary processing issue. Please try again - TransactionId:{transaction.Id} ReloadAmount:{transaction.ReloadAmount}");
                                        }
                                        else
                                        {
                                            logger.Error(string.Format("Reload replenishCash: ReturnCode Failure = {0}({1}) {2}, terminal = {3}",
                                                (ELBENEXReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber));

                                            transaction.StoredValueInfo.AccountId = response.cardId.ToString();

                                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                        }
                                    }
                                    else
                                    {
                                        logger.Info(string.Format("Reload replenishCash: ReturnCode Success = {0}({1}) {2}, terminal = {3}",
                                            (ELBENEXReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber));

                                        // Same success handling as the card reload: balance from
                                        // replenishBalanceAmount, SUCCESS, reload rows, then the
                                        // save below.
                                        transaction.StoredValueInfo.Balance = response.replenishBalanceAmount.ToCurrency();
                                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                                        transaction.SaveReloadToDB();
                                    }
                                    transaction.SaveToDb();
                                }
                                else
                                {
                                    logger.Error("ELBENEX Cash Reload - Unable to determine stored value type");
                                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                    transaction.SaveToDb();
                                }
                            }
                            else
                            {
                                logger.Error("ELBENEX Cash Reload - Missing Stored Value Info - Failed");
                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                transaction.SaveToDb();
                            }
                        }
                        break;
                    default:
                        logger.Error($"ELBENEX Reload - Failure - Unknown TransactionMethod {transaction.TransactionMethod}");
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        transaction.SaveToDb();
                        break;
                }
            }
            catch(Exception ex)
            {
                // Any exception from either branch marks the transaction FAILURE and saves it.
                logger.Error(ex, $"ELBENEX an unhandled exception has occurred while trying to Reload account on Transaction:{transaction.TransactionId}");
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                transaction.SaveToDb();
            }
        }
        
        /// <summary>
        /// Sends each transaction's grand total to the service's batch call on the card-present
        /// terminal. Each item gets its own client, settings read and try block, so one failure
        /// marks only that transaction FAILURE and the loop goes on. An empty list makes no calls.
        /// </summary>
        public void BatchTransactions(List<TransactionDto> transactions)
        {
            foreach (TransactionDto transaction in transactions)
            {
                try
                {
                    var client = GetClient(ELBENEXTerminalType.CARDSWIPE_PROXIMITY);

                    var configSerialNumber = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_SERIALNUMBER);
                    var username = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_USERNAME);
                    var password = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_PASSWORD);
                    var elbenexSerialNumber = serialNumberPrefix + configSerialNumber;

                    var amount = (transaction.GetGrandTotal()).ToIntegerCurrency();
                    var elbenexTransactionId = transaction.GetELBENEXTransactionID();
                    logger.Info($@"EPortConnectService.EC2Response response = client?.batch(Username, Password, {elbenexSerialNumber}, {elbenexTransactionId}, {amount}, TRAN_RESULT_SUCCESS, string.Empty, string.Empty)");
                    // Only the amount, transaction id and terminal serial identify the item. The
                    // two trailing arguments are empty strings.
                    var response = client?.batch(username, password, elbenexSerialNumber, elbenexTransactionId,
                        amount, TRAN_RESULT_SUCCESS, string.Empty, string.Empty);
                    // Any code other than RES_SUCCESS marks the item FAILURE. The response's
                    // message is logged only on success.
                    if (response.returnCode != (int)ELBENEXReturnCodeType.RES_SUCCESS)
                    {
                        logger.Error("ELBENEX Batch: RES_FAILED - AddToBatch Failed");
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    }
                    else
                    {
                        logger.Info($"BatchResponse - {response.returnCode} {response.returnMessage}");
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    }
                    transaction.SaveToDb();
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"ELBENEX an unhandled exception has occurred while trying to BatchTransactions on Transaction:{transaction.TransactionId}");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    transaction.SaveToDb();
                }
            }
        }

        /// <summary>
        /// Entry point for one transaction. It records a new attempt, then dispatches on
        /// TransactionType. AUTH_PURCHASE goes to CreditSale, BALANCE_INQUIRY to GetAccountInfo,
        /// RELOAD to Reload, and the two token types to RegisterToken and UnregisterToken. REVERSAL
        /// and unknown types fail at once. Afterwards, any path that left Status at PROCESSING is
        /// moved to SUBMITTED and saved.
        /// </summary>
        public void ProcessTransaction(TransactionDto transaction)
        {
            // Called before dispatch, so every call counts as an attempt, including ones that fail
            // right away.
            transaction.NewAttempt();
            switch (transaction.TransactionType)
            {
                case TransactionType.AUTH_PURCHASE:
                    // Only a grand total above zero is charged. Zero and negative totals take the
                    // local path without contacting the service.
                    if (transaction.GetGrandTotal() > 0.00m)
                    {
                        CreditSale(transaction);
                    }
                    else
                    {
                        // With no service call, the transaction id is the current Unix time in
                        // seconds as a string, which is then also quoted in TransactionResult.
                        transaction.TransactionId = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString();
                        transaction.TransactionResult = $"SUCCESS - Zero amount transaction {transaction.TransactionId}";
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        // Sales rows are written only when there is no reload amount. With a
                        // reload amount, only the transaction itself is saved.
                        if (transaction.ReloadAmount == 0.00m)
                        {
                            transaction.SaveSalesToDB();
                        }
                        transaction.SaveToDb();
                    }
                    break;
                case TransactionType.BALANCE_INQUIRY:
                    this.GetAccountInfo(transaction);
                    break;
                case TransactionType.RELOAD:
                    this.Reload(transaction);
                    break;
                case TransactionType.REGISTER_TOKEN:
                    RegisterToken(transaction);
                    break;
                case TransactionType.UNREGISTER_TOKEN:
                    UnregisterToken(transaction);
                    break;

                // Reversals are declined here and recorded as FAILURE.
                case TransactionType.REVERSAL:
                    logger.Error($"ELBENEX - TransactionType: {transaction.TransactionType.ToString()} is unsupported");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    transaction.SaveToDb();
                    break;
                default:
                    logger.Error($"ELBENEX - TransactionType: {transaction.TransactionType.ToString()} is unknown");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    transaction.SaveToDb();
                    break;
            }
            // Catches handlers that finished without setting a final status. Examples are the
            // temporary-processing branch of a cash reload, an exception in GetAccountInfo, and
            // token calls skipped for missing data.
            if (transaction.Status == CreditHandlerTransactionStatus.PROCESSING)
            {
                transaction.Status = CreditHandlerTransactionStatus.SUBMITTED;
                transaction.SaveToDb();
            }
        }

        /// <summary>
        /// Tokenizes the stored-value swipe on the ECOMMERCE terminal. On success the card id and
        /// tokenHex are stored as XML in transaction.Token, the form ToELBENEXCardToken reads back.
        /// Without StoredValueInfo or a stored-value swipe, nothing is sent or saved here.
        /// </summary>
        private void RegisterToken(TransactionDto transaction)
        {
            try
            {
                // The client and ECOMMERCE settings are fetched before the null checks, so they
                // are created even when nothing is sent.
                var client = GetClient(ELBENEXTerminalType.ECOMMERCE);

                var username = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_ECOMMERCE_USERNAME);
                var password = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_ECOMMERCE_PASSWORD);
                var serialNumber = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_ECOMMERCE_SERIALNUMBER);

                if (transaction.StoredValueInfo != null)
                {
                    var cardData = transaction.CardSwipes.Where(x => x.CardType == CardType.STORED_VALUE).FirstOrDefault();
                    if (cardData != null)
                    {
                        var elbenexTransactionId = transaction.GetELBENEXTransactionID();
                        transaction.TransactionData = string.Format(
                            $@"EPortConnectService.tokenizeEncrypted(Username, Password, {serialNumber}, {elbenexTransactionId}, {(CardReaderType)ReaderType}, {cardData?.Track2.Length ?? 0}, cardData?.Track2, cardData?.KeySerialNumber, {transaction.StoredValueInfo.Attributes["billingPostalCode"]}, string.Empty, string.Empty)");
                        // The request requires a billingPostalCode attribute in StoredValueInfo.
                        // Without it, the indexer throws, already while TransactionData is built,
                        // and the catch records FAILURE.
                        var response = client?.tokenizeEncrypted(username, password, serialNumber, elbenexTransactionId, ReaderType, cardData?.Track2.Length ?? 0, cardData?.Track2, 
                            cardData?.KeySerialNumber, transaction.StoredValueInfo.Attributes["billingPostalCode"], string.Empty, string.Empty);

                        transaction.TransactionResult += response.ToXml();

                        if (response.returnCode != (int)ELBENEXReturnCodeType.RES_SUCCESS)
                        {
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            // RES_FAILED_R8 gets its own log message. The status is the same
                            // FAILURE as for any other failing code.
                            if(response.returnCode == (int)ELBENEXReturnCodeType.RES_FAILED_R8)
                            {
                                logger.Error($"ELBENEX Tokenize: {elbenexTransactionId} {response.returnCode} {response.returnMessage} Failed - Most likely your ECOMMERCE Terminal doesn't have the tokenize profile template added - Contact ELBENEX for resolution");
                            }
                            else
                            {
                                logger.Error($"ELBENEX Tokenize: {elbenexTransactionId} {response.returnCode} {response.returnMessage} Failed");
                            }
                        }
                        else
                        {
                            logger.Info($"ELBENEX Tokenize: {elbenexTransactionId} {response.returnCode} {response.returnMessage} Success");
                            var elbenexCardToken = new ELBENEXCardToken()
                            {
                                Token = response.tokenHex,
                                CardId = response.cardId.ToString()
                            };
                            // Token replaces whatever the transaction held before. Later token
                            // charges and lookups read it back through ToELBENEXCardToken.
                            transaction.Token = elbenexCardToken.ToXml();
                            transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        }
                        transaction.SaveToDb();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, $"ELBENEX an unhandled exception has occurred while trying to RegisterToken on Transaction:{transaction.TransactionId}");
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                transaction.SaveToDb();
            }
        }

        /// <summary>
        /// Removes a saved token on the ECOMMERCE terminal using the card id and token parsed from
        /// transaction.Token. Both RES_SUCCESS and RES_APPROVED_PERFORMED count as success. If
        /// StoredValueInfo is null or the token cannot be read, nothing is sent or saved.
        /// </summary>
        private void UnregisterToken(TransactionDto transaction)
        {
            try
            {
                var client = GetClient(ELBENEXTerminalType.ECOMMERCE);

                var username = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_ECOMMERCE_USERNAME);
                var password = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_ECOMMERCE_PASSWORD);
                var serialNumber = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_ECOMMERCE_SERIALNUMBER);

                // StoredValueInfo is not used by the request, but it must be non-null for anything
                // to happen.
                if (transaction.StoredValueInfo != null)
                {

                    var elbenexCardToken = transaction.Token.ToELBENEXCardToken();
                    if (elbenexCardToken != null)
                    {
                        var elbenexTransactionId = transaction.GetELBENEXTransactionID();
                        transaction.TransactionData = string.Format($@"EPortConnectService.EC2Response response = client?.untokenize(Username, Password, {serialNumber}, {elbenexCardToken.CardId}, Token, string.Empty)");
                        // CardId must be numeric for int.Parse. Otherwise the catch marks FAILURE.
                        var response = client?.untokenize(username, password, serialNumber, int.Parse(elbenexCardToken.CardId), elbenexCardToken.Token, string.Empty);

                        transaction.TransactionResult += response.ToXml();

                        // Two return codes are accepted, so a token the service reports as already
                        // handled with RES_APPROVED_PERFORMED is still a success.
                        if (!new List<int>() { (int)ELBENEXReturnCodeType.RES_SUCCESS, (int)ELBENEXReturnCodeType.RES_APPROVED_PERFORMED }.Contains(response.returnCode))
                        {
                            logger.Error($"ELBENEX Tokenize: {elbenexTransactionId} {response.returnCode} {response.returnMessage} Failed");
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        }
                        else
                        {
                            logger.Info($"ELBENEX Tokenize: {elbenexTransactionId} {response.returnCode} {response.returnMessage} Success");
                            transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        }
                        transaction.SaveToDb();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, $"ELBENEX an unhandled exception has occurred while trying to GetCardInfo on Transaction:{transaction.TransactionId}");
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                transaction.SaveToDb();
            }
        }

        /// <summary>
        /// Sets cardData.CardType from the masked track 2. STORED_VALUE is used when the six
        /// characters after the first one match an entry in StoredValueList, and LOYALTY otherwise.
        /// An empty or null masked track leaves CardType unchanged and logs an error.
        /// </summary>
        public void GetCardDataType(CardData cardData)
        {
            // Comparison is an exact string match. The "6396**" entry matches only when the masked
            // track literally has two asterisks in those positions.
            List<string> StoredValueList = new List<string>() { "639621", "639600", "6396**" };

            try
            {
                if (!string.IsNullOrEmpty(cardData.Track2Masked))
                {
                    // The first character is skipped before taking six. For example,
                    // ";6396211234..." yields "639621", which matches STORED_VALUE, while
                    // ";4111..." yields "4111.." and becomes LOYALTY. A one-character track yields
                    // "" and also becomes LOYALTY.
                    if (StoredValueList.Contains(new string(cardData.Track2Masked.Substring(1).Take(6).ToArray())))
                    {
                        cardData.CardType = CardType.STORED_VALUE;
                    }
                    else
                    {
                        cardData.CardType = CardType.LOYALTY;
                    }
                }
                else
                {
                    logger.Error("ELBENEX Attempt to get Card Type failed for Card Swipe - No valid payment information entered");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while deterimining Card Type");
            }
            
        }

        /// <summary>
        /// Capability flags that tell the caller what this handler supports. Barcode payments,
        /// promotion codes and offline credit are reported unsupported, and the barcode argument is
        /// ignored.
        /// </summary>
        public bool IsBarcodePayment(string barcode)
        {
            return false;
        }
        public bool HasBarcodePayment()
        {
            return false;
        }

        public bool HasPromotionCodes()
        {
            return false;
        }

        /// <summary>
        /// Fingerprint support is reported as available.
        /// </summary>
        public bool HasFingerprint()
        {
            return true;
        }

        public bool HasOfflineCC()
        {
            return false;
        }

        /// <summary>
        /// NFC and account management are reported as available. DeviceDriven reports false.
        /// </summary>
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

        #endregion iCreditHandlerClient imple
    }
}
