/*
 * Drives a payment terminal through the castlesTerminal device for card purchases, while most
 * capability queries return fixed values. Construction submits a serial-number command. Its
 * completion handler stores the trimmed serial, then compares the configured credit handler
 * transaction timeout and session timeout against a 120 minimum, reporting and saving 120 for
 * either one that is lower. ProcessTransaction flags each attempt offline, sends AUTH_PURCHASE
 * transactions with a positive total to Purchase, settles zero totals locally and fails other
 * types. Purchase submits a sale command with the cart totals, records success or failure on the
 * transaction and then persists it.
 */
using CreditHandler.Commands.Adaria;
using DeviceService.Devices;
using DeviceService.Helpers;
using ConfigurationService;
using NLog;
using System;
using System.Collections.Generic;

namespace CreditHandler
{
    public class Adaria : iCreditHandlerClient
    {
        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        public event EventHandler<CardData> CardSwiped;

        private DeviceService.Devices.iCastlesTerminal castlesTerminal;
        private iCreditHandlerService creditHandlerService;
        private iConfigurationService configurationService;
        /// <summary>
        /// Minimum applied to both timeout settings in the serial-number completion handler; a
        /// stored value below it is reported and replaced with 120.
        /// </summary>
        private const int PURCHASE_TRANSACTION_TIMEOUT = 120;
        public string StoredValueName { get; private set; }

        public Adaria(
            DeviceService.Devices.iCastlesTerminal castlesTerminal,
            iCreditHandlerService creditHandlerService,
            iConfigurationService configurationService)
        {
            StoredValueName = "Swipe";

            this.castlesTerminal = castlesTerminal;
            this.creditHandlerService = creditHandlerService;
            this.configurationService = configurationService;
            // Runs after all three fields are set because the serial-number completion handler it
            // wires up reads configurationService and creditHandlerService.
            Init();
        }

        private void Init()
        {
            GetSerialNumberCommand cmd = new GetSerialNumberCommand();
            cmd.CommandComplete += GetSerialNumberCommand_CommandComplete;
            castlesTerminal.SubmitCommand(cmd);
        }

        private void GetSerialNumberCommand_CommandComplete(object sender, bool success)
        {
            GetSerialNumberCommand cmd = (GetSerialNumberCommand)sender;

            if (success)
            {
                // Leading zeros are stripped before the serial is stored on the terminal, so
                // 000123 becomes 123; the log line below still prints the untrimmed value.
                castlesTerminal.SerialNumber = cmd.SerialNumber.TrimStart('0');
                logger.Info("Swipe - GetSerialNumber Success!  S/N#: " + cmd.SerialNumber + " Version: "+cmd.SwVersion);
            }
            else
            {
                logger.Error("Swipe - GetSerialNumber Failure!");
            }
            // The handler detaches itself, so it runs once for this command object.
            cmd.CommandComplete -= GetSerialNumberCommand_CommandComplete;

            // A missing setting defaults to 0, which is below the minimum, so it is reported and
            // overwritten. Both checks run whether or not the serial-number read succeeded.
            var pcsetting = configurationService.GetValue(ConfigurationService.SettingNames.CREDITHANDLER_TRANSACTIONTIMEOUTSECONDS, 0);
            var psetting = configurationService.GetValue(ConfigurationService.SettingNames.SESSIONTIMEOUT, 0);
            // For example, a stored timeout of 60 gives 60 < 120, so the failure message names 60
            // and 120 and the string 120 is saved; values of 120 or more are left alone.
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

        public void BatchTransactions(List<TransactionDto> transactions) { }

        public bool IsBarcodePayment(string barcode)
        {
            return false;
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
                    // Purchase persists the transaction itself, so this return skips the SaveToDb
                    // call at the end.
                    return;
                }
                else
                {
                    // A total of zero or less never reaches the terminal; the id is the local time
                    // converted to Unix seconds.
                    transaction.TransactionId = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString();
                    transaction.TransactionResult = "SUCCESS - Zero amount transaction " + transaction.TransactionId;
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    // Sales rows are written only when nothing is being reloaded; the transaction
                    // record itself is still saved below.
                    if (transaction.ReloadAmount == 0)
                    {
                        transaction.SaveSalesToDB();
                    }
                }
            }
            else
            {
                logger.Error("Swipe - Transaction Type: " + transaction.TransactionType.ToString() + " - is unknown");
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
            }
            transaction.SaveToDb();
        }

        private void Purchase(TransactionDto transaction)
        {
            var totals = transaction.GetSaleTotal();
            // The sale command carries the cart total and item count taken from GetSaleTotal.
            SaleTransactionCommand cmd = new SaleTransactionCommand(totals.Total, totals.TotalItems);
            castlesTerminal.SubmitCommand(cmd);
            // The raw response bytes are logged before the parsed Result is checked.
            var resp = cmd.GetResponse();
            logger.Info(SerialCommandRunner.PrintByteArray(resp));
            if (cmd.Result.TransactionResult == AdariaTransactionResult.SUCCESS)
            {
                transaction.TransactionId = transaction.GenerateTimestamp().ToString();
                // The amount uses the current culture's currency format, so a total of 5 reads as
                // $5.00 under en-US, followed by the card brand, STAN and card number field from
                // the terminal result.
                transaction.TransactionResult = "SUCCESS " + transaction.GetGrandTotal().ToString("c") + " CARD TYPE:" + cmd.Result.CardBrand + " STAN:" + cmd.Result.Stan + " CARD(LAST4):" + cmd.Result.CardNumber;
                transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                transaction.SaveSalesToDB();
            }
            else
            {
                // A failure keeps the terminal's result code in the text and writes no sales rows;
                // SaveToDb below runs for both outcomes.
                transaction.TransactionResult = "FAILURE " + (cmd.Result.TransactionResult).ToString() + " " + transaction.GetGrandTotal().ToString("c") + " CARD TYPE:" + cmd.Result.CardBrand + " STAN:" + cmd.Result.Stan + " CARD(LAST4):" + cmd.Result.CardNumber;
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
            }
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

        /// <summary>
        /// Unlike the Swipe client, this client reports itself as device driven.
        /// </summary>
        public bool DeviceDriven()
        {
            return true;
        }

        public bool HasAccountManagement()
        {
            return false;
        }
    }
}
