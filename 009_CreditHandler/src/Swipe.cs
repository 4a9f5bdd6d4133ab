/*
 * Connects the kiosk to a Castles terminal for card payments and stored-value swipes. Init submits
 * a one-off serial-number command and registers a SessionBeginCommand as the runner command
 * SessionListener. The listener's completion handler turns card-swipe results into CardSwiped
 * events, and turns heartbeat results into updates of the terminal's Offline flag and of the
 * shopping cart maximum amount and quantity settings. The serial-number handler also enforces a
 * 120 minimum on the transaction and session timeouts. ProcessTransaction and Purchase settle
 * purchases in the same way as the Adaria client. ClearCardSwipe, SendLoyaltyBarcode and
 * RebootTerminal submit commands without waiting for a reply.
 */
using CreditHandler.Commands.Swipe;
using ConfigurationService;
using DeviceService.Devices;
using DeviceService.Helpers;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace CreditHandler
{
    public class Swipe : iCreditHandlerClient, iCreditHandlerSwipe
    {
        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        public event EventHandler<CardData> CardSwiped;

        private DeviceService.Devices.iCastlesTerminal castlesTerminal;
        private iCreditHandlerService creditHandlerService;
        private iConfigurationService configurationService;
        public string StoredValueName { get; private set; }
        private bool aciConnected = false;
        /// <summary>
        /// Lower bound for both timeout settings; a smaller stored value is reported and replaced
        /// with 120.
        /// </summary>
        private const int PURCHASE_TRANSACTION_TIMEOUT = 120;

        public Swipe(
            DeviceService.Devices.iCastlesTerminal castlesTerminal, 
            iCreditHandlerService creditHandlerService,
            iConfigurationService configurationService)
        {
            StoredValueName = "Swipe";

            this.castlesTerminal = castlesTerminal;
            this.creditHandlerService = creditHandlerService;
            this.configurationService = configurationService;
            // Init must run last because both completion handlers it wires up use the services
            // assigned above.
            Init();
        }

        private void Init()
        {
            GetSerialNumberCommand cmd = new GetSerialNumberCommand();
            cmd.CommandComplete += GetSerialNumberCommand_CommandComplete;
            // The serial-number command is submitted directly, while the session listener below is
            // registered as a runner entry instead.
            castlesTerminal.SubmitCommand(cmd);

            SessionBeginCommand sessionBeginCommand = new SessionBeginCommand();
            sessionBeginCommand.CommandComplete += SessionBeginCommand_CommandComplete;
            // The listener is stored under the key SessionListener with a zero interval and
            // LastRun set to now. Its completion handler is never detached, so it handles each
            // completion of this command object.
            castlesTerminal.AddRunnerCommand(
                "SessionListener",
                new RunnerCommand
                {
                    SerialCommand = sessionBeginCommand,
                    Interval = new TimeSpan(0, 0, 0),
                    LastRun = DateTime.Now
                });
        }

        private void GetSerialNumberCommand_CommandComplete(object sender, bool success)
        {
            GetSerialNumberCommand cmd = (GetSerialNumberCommand)sender;

            if (success)
            {
                // Leading zeros are dropped, so 000123 is stored as 123, while the log keeps the
                // raw serial; the software version is stored on the terminal as well.
                castlesTerminal.SerialNumber = cmd.SerialNumber.TrimStart('0');
                castlesTerminal.Version = cmd.SwVersion;
                logger.Info("Swipe - GetSerialNumber Success!  S/N#: " + cmd.SerialNumber + " Version: " + cmd.SwVersion);
            }
            else
            {
                logger.Error("Swipe - GetSerialNumber Failure!");
            }
            // The handler detaches itself, so it runs once for this command object.
            cmd.CommandComplete -= GetSerialNumberCommand_CommandComplete;

            // Missing settings default to 0 and so fall below the minimum. These checks run after
            // both a successful and a failed serial read.
            var pcsetting = configurationService.GetValue(ConfigurationService.SettingNames.CREDITHANDLER_TRANSACTIONTIMEOUTSECONDS, 0);
            var psetting = configurationService.GetValue(ConfigurationService.SettingNames.SESSIONTIMEOUT, 0);
            // A stored 90 gives 90 < 120, so OnClientFailure gets a message naming 90 and 120 and
            // the string 120 is saved; a value of 120 or more is left alone.
            if (pcsetting < PURCHASE_TRANSACTION_TIMEOUT)
            {
                creditHandlerService.OnClientFailure(
                    string.Format(
                        "Current Credit Handler Timeout: {0} is less than SWIPE minimum: {1}",
                        pcsetting,
                        PURCHASE_TRANSACTION_TIMEOUT));
                
                configurationService.SaveToDB(
                    ConfigurationService.SettingNames.CREDITHANDLER_TRANSACTIONTIMEOUTSECONDS,
                    PURCHASE_TRANSACTION_TIMEOUT.ToString(),
                    false,
                    false);
            }
            // The session timeout is checked on its own, so one completion can raise both
            // messages.
            if (psetting < PURCHASE_TRANSACTION_TIMEOUT)
            {
                creditHandlerService.OnClientFailure(
                    string.Format(
                        "Current Session Timeout: {0} is less than SWIPE minimum: {1}",
                        psetting,
                        PURCHASE_TRANSACTION_TIMEOUT));

                configurationService.SaveToDB(
                    ConfigurationService.SettingNames.SESSIONTIMEOUT,
                    PURCHASE_TRANSACTION_TIMEOUT.ToString(),
                    false,
                    false);
            }
        }

        /// <summary>
        /// Update ACI Status Flag with value from GetStatusCommand
        /// </summary>
        private void GetStatusCommand_CommandComplete(object sender, bool success)
        {
            GetStatusCommand cmd = (GetStatusCommand)sender;

            if (success)
            {
                if (cmd.IsAciConnected != aciConnected)
                {
                    string err;
                    if (aciConnected)
                    {
                        err = "Castles UPT1000 - The terminal is not connected with the ACI";
                        logger.Warn(err);
                    }
                    else
                    {
                        err = "Castles UPT1000 - The terminal is now connected with the ACI";
                        logger.Info(err);
                    }
                    creditHandlerService.OnClientFailure(err);
                    aciConnected = !aciConnected;
                }

                //Write to database as needed
                var maxAmountSetting = configurationService.GetValue(ConfigurationService.SettingNames.SHOPPINGCART_MAXAMOUNT, 0M);
                var maxVendSetting = configurationService.GetValue(ConfigurationService.SettingNames.SHOPPINGCART_MAXQUANTITY, 0);

                if (cmd.MaxAmount != maxAmountSetting)
                {
                    logger.Info("GetStatusCommand - Update to ShoppingCart.MaxAmount " + maxAmountSetting.ToString("c") + " -> " + cmd.MaxAmount.ToString("c"));
                    configurationService.SaveToDB(
                        ConfigurationService.SettingNames.SHOPPINGCART_MAXAMOUNT,
                        cmd.MaxAmount.ToString(),
                        false, false);
                }

                if (cmd.MaxVends != maxVendSetting)
                {
                    logger.Info("GetStatusCommand - Update to ShoppingCart.MaxQuantity " + maxVendSetting.ToString() + " -> " + cmd.MaxVends.ToString());
                    configurationService.SaveToDB(
                    ConfigurationService.SettingNames.SHOPPINGCART_MAXQUANTITY,
                    cmd.MaxVends.ToString(),
                    false, false);
                }
            }
            else
            {
                creditHandlerService.OnClientFailure("GetStatusCommand - Timeout");
            }
            cmd.CommandComplete -= GetStatusCommand_CommandComplete;
        }

        private void SessionBeginCommand_CommandComplete(object sender, bool success)
        {
            // A failed read only logs an error; no event is raised and no setting changes.
            if (success)
            {
                SessionBeginCommand cmd = (SessionBeginCommand)sender;
                // On success, results other than CARDSWIPE and HEARTBEAT are ignored.
                if (cmd.Result == SwipeTransactionResult.CARDSWIPE)
                {
                    //StoredValue            
                    if (!string.IsNullOrEmpty(cmd.StoredValueCardNumber))
                    {
                        // A non-empty stored-value number marks a stored-value card, and the
                        // number goes into both Track2 and Track2Masked. Because the event is
                        // invoked through ?., a swipe with no subscribers is only logged.
                        CardSwiped?.Invoke(this, new CardData() { CardType = CardType.STORED_VALUE, Track2 = cmd.StoredValueCardNumber, Track2Masked = cmd.StoredValueCardNumber });
                        logger.Info("Swipe - Stored Value Card swipe detected: " + cmd.StoredValueCardNumber);
                    }
                    else //Credit
                    {
                        // Without a stored-value number, the swipe is treated as a credit card
                        // handled on the terminal, and only a placeholder masked track is passed
                        // on.
                        CardSwiped?.Invoke(this, new CardData() { CardType = CardType.CledcOnboardCC, Track2Masked = "Credit" });
                        logger.Info("Swipe - Credit Card swipe detected");
                    }
                }
                else if (cmd.Result == SwipeTransactionResult.HEARTBEAT)
                {
                    logger.Info("Swipe - Heartbeat ACI Connected:" + (cmd.IsAciConnected ? "Y" : "N") + " Max Vends:" + cmd.MaxVends + " Max Amount:" + cmd.MaxAmount);
                    // Offline should be the opposite of IsAciConnected, so equal values mean the
                    // two disagree. For example, Offline true with IsAciConnected true logs a
                    // change to Online and sets Offline to false.
                    if (castlesTerminal.Offline == cmd.IsAciConnected)
                    {
                        logger.Info("Swipe - ACI Connected changed to " + (cmd.IsAciConnected ? "Online" : "Offline") + " was " + (castlesTerminal.Offline ? "Offline" : "Online") );
                        castlesTerminal.Offline = !cmd.IsAciConnected;
                    }

                    //Write to database as needed
                    var maxAmountSetting = configurationService.GetValue(ConfigurationService.SettingNames.SHOPPINGCART_MAXAMOUNT, 0M);
                    var maxVendSetting = configurationService.GetValue(ConfigurationService.SettingNames.SHOPPINGCART_MAXQUANTITY, 0);

                    // The terminal's limits override the configuration: a stored 0 for a missing
                    // setting against a terminal maximum of 20 saves 20. Equal values cause no
                    // write.
                    if (cmd.MaxAmount != maxAmountSetting)
                    {
                        logger.Info("GetStatusCommand - Update to ShoppingCart.MaxAmount " + maxAmountSetting.ToString("c") + " -> " + cmd.MaxAmount.ToString("c"));
                        configurationService.SaveToDB(
                            ConfigurationService.SettingNames.SHOPPINGCART_MAXAMOUNT,
                            cmd.MaxAmount.ToString(),
                            false, false);
                    }

                    // The maximum quantity is synced the same way, compared as integers.
                    if (cmd.MaxVends != maxVendSetting)
                    {
                        logger.Info("GetStatusCommand - Update to ShoppingCart.MaxQuantity " + maxVendSetting.ToString() + " -> " + cmd.MaxVends.ToString());
                        configurationService.SaveToDB(
                        ConfigurationService.SettingNames.SHOPPINGCART_MAXQUANTITY,
                        cmd.MaxVends.ToString(),
                        false, false);
                    }
                }                
            }
            else
            {
                logger.Error("CastlesPay - SessionBeginCommand exited without successful card read");
            }
        }

        public void BatchTransactions(List<TransactionDto> transactions) { }

        public void RebootTerminal()
        {
            // The reboot is submitted without waiting; ResetCommand_CommandComplete only logs the
            // outcome.
            RebootTerminalCommand cmd = new RebootTerminalCommand();
            cmd.CommandComplete += ResetCommand_CommandComplete;
            castlesTerminal.SubmitCommand(cmd);
        }

        private void ResetCommand_CommandComplete(object sender, bool success)
        {
            if (success)
            {
                logger.Info("Swipe - RebootTerminal command complete");
            }
            else
            {
                logger.Error("Swipe - RebootTerminal command failure");
            }
        }

        public bool IsBarcodePayment(string barcode)
        {
            bool ret = false;

            // A null or empty barcode returns false without reading configuration.
            if (!string.IsNullOrEmpty(barcode))
            {
                // Only the configured prefix is tested; an empty or missing prefix makes every
                // barcode return false.
                var storedValuePrefix = configurationService.GetValue(ConfigurationService.SettingNames.CREDITHANDLER_SWIPE_PREFIX);

                // With prefix 77, barcode 771234 returns true and 123477 returns false. StartsWith
                // with a string argument compares using the current culture.
                if (!string.IsNullOrEmpty(storedValuePrefix) && barcode.StartsWith(storedValuePrefix))
                {
                    logger.Info("IsBarcodePayment = True " + barcode + " is correct length and contains recognized prefix");
                    ret = true;
                }
                else
                {
                    logger.Warn("GetStoredValueCardNumber Barcode detected " + barcode + " is not the correct prefix and/or length");
                }
            }

            return ret;
        }
        public bool HasBarcodePayment()
        {
            return true;
        }

        public void GetCardDataType(CardData cardData) { }

        public void ProcessTransaction(TransactionDto transaction)
        {
            // Each attempt is counted and flagged offline before the transaction type is checked.
            transaction.NewAttempt();
            transaction.Offline = true;
            if (transaction.TransactionType == TransactionType.AUTH_PURCHASE)
            {
                if (transaction.GetGrandTotal() > 0)
                {                    
                    Purchase(transaction);
                    // Purchase saves the transaction itself, so this return skips the SaveToDb
                    // call at the end.
                    return;                    
                }
                else
                {
                    // A total of zero or less is approved locally without the terminal, using the
                    // local time in Unix seconds as the id.
                    transaction.TransactionId = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString();
                    transaction.TransactionResult = "SUCCESS - Zero amount transaction " + transaction.TransactionId;
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    // Sales rows are saved only when ReloadAmount is 0; the transaction itself is
                    // saved below in every case.
                    if (transaction.ReloadAmount == 0)
                    {
                        transaction.SaveSalesToDB();
                    }
                }
            }
            else
            {
                // Any other type fails without contacting the terminal and is still saved below.
                logger.Error("Swipe - Transaction Type: " + transaction.TransactionType.ToString() + " - is unknown");
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
            }
            transaction.SaveToDb();
        }

        private void Purchase(TransactionDto transaction)
        {
            var totals = transaction.GetSaleTotal();
            // The total and item count come from GetSaleTotal; the raw response bytes are logged
            // before the parsed result is checked.
            SaleTransactionCommand cmd = new SaleTransactionCommand(totals.Total, totals.TotalItems) ;
            castlesTerminal.SubmitCommand(cmd);
            var resp = cmd.GetResponse();
            logger.Info(SerialCommandRunner.PrintByteArray(resp));
            // Only SUCCESS approves the sale and writes sales rows. Any other result code goes
            // into the FAILURE text, together with the amount in the current culture's currency
            // and the card brand, STAN and card number field from the terminal.
            if (cmd.Result.TransactionResult == CreditHandler.Commands.Swipe.SwipeTransactionResult.SUCCESS)
            {
                transaction.TransactionId = transaction.GenerateTimestamp().ToString();
                transaction.TransactionResult = "SUCCESS " + transaction.GetGrandTotal().ToString("c") + " CARD TYPE:" + cmd.Result.CardBrand + " STAN:" + cmd.Result.Stan + " CARD(LAST4):" + cmd.Result.CardNumber;
                transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                transaction.SaveSalesToDB();
            }
            else
            {
                transaction.TransactionResult = "FAILURE " + (cmd.Result.TransactionResult).ToString() + " " + transaction.GetGrandTotal().ToString("c") + " CARD TYPE:" + cmd.Result.CardBrand + " STAN:" + cmd.Result.Stan + " CARD(LAST4):" + cmd.Result.CardNumber;
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
            }
            // Runs for both the success and the failure outcome.
            transaction.SaveToDb();
        }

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
            return false;
        }

        public bool DeviceDriven()
        {
            // This client reports false here, while the Adaria client reports true.
            return false;
        }

        public bool HasAccountManagement()
        {
            return false;
        }

        public void ClearCardSwipe()
        {
            // A sale command with a zero total and zero items is sent to clear the pending swipe;
            // its response is not read.
            SaleTransactionCommand cmd = new SaleTransactionCommand(0, 0);
            castlesTerminal.SubmitCommand(cmd);
            logger.Info("ClearCardSwipe Command Issued");
        }

        public void SendLoyaltyBarcode(string barcode)
        {
            // The scanned barcode is forwarded to the terminal as a stored-value scan, with no
            // completion handler attached.
            StoredValueScannedCommand cmd = new StoredValueScannedCommand(barcode);
            castlesTerminal.SubmitCommand(cmd);
            logger.Info("SendLoyaltyBarcode Command Issued " + barcode);
        }
    }
}
