/*
 * Runs a Castles payment terminal for card sales and hands stored-value card work to a Heartland
 * object. The constructor sets a command delay on the terminal and then calls Init. Init starts a
 * background fetch of the terminal's settings and writes back any setting that differs from
 * configuration. It also registers a repeating session-begin poll and starts a long-running loop.
 * The poll reports swipes and heartbeats, and the loop marks the terminal offline once no
 * heartbeat has arrived for 300 seconds. ProcessTransaction routes each transaction by type,
 * writes the outcome onto it and saves it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using NLog;
using DatabaseService;
using Newtonsoft.Json;
using ConfigurationService;
using DeviceService.Devices;
using DeviceService.Helpers;
using DeviceService;
using CreditHandler.Commands;
using CreditHandler.Commands.GlobalConnectCastles;

namespace CreditHandler
{
    /// <summary>
    /// One instance serves both interfaces; swipes reach subscribers through CardSwiped, which is
    /// raised from the poll's completion handler rather than from a caller's request.
    /// </summary>
    public class CastlesPay : iCreditHandlerClient, iCreditHandlerSwipe

    {
        private iCastlesTerminal castlesTerminal;
        private iCreditHandlerService creditHandlerService;
        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        private iConfigurationService configurationService;
        public event EventHandler<CardData> CardSwiped;
        /// <summary>
        /// The default scheduler runs the heartbeat worker started in Init.
        /// </summary>
        TaskScheduler scheduler = TaskScheduler.Default;
        Heartland heartland;
        Task heartbeatsWorker;
        /// <summary>
        /// RunHeartbeat checks this source on each pass, and waits on its wait handle so that a
        /// cancel ends the sleep early.
        /// </summary>
        System.Threading.CancellationTokenSource cts;
        public string StoredValueName { get; private set; }
        /// <summary>
        /// LastHeartbeat is written by the poll callback when a heartbeat arrives and read by the
        /// watchdog loop on another thread.
        /// </summary>
        DateTime LastHeartbeat;
        /// <summary>
        /// Init runs last so every dependency and StoredValueName are assigned before the
        /// background tasks and poll callbacks can use them.
        /// </summary>
        public CastlesPay(iCastlesTerminal castlesTerminal, iCreditHandlerService creditHandlerService, Heartland heartland, iConfigurationService configurationService)
        {
            this.heartland = heartland;
            this.configurationService = configurationService;
            StoredValueName = heartland.StoredValueName;
            this.creditHandlerService = creditHandlerService;
            this.castlesTerminal = castlesTerminal;
            castlesTerminal.setCommandDelay(200);

            Init();
        }
        private void Init()
        {
            //get eps offline/retry interval settings
            RunGetSettings();

            //
            // Add SessionBeginCommand to Poll the device
            // to see if a card has been swiped
            //
            SessionBeginCommand sessionBeginCommand = new SessionBeginCommand();
            // This handler receives every poll result, whether it is a swipe or a heartbeat, and
            // decides between them by the command's Result.
            sessionBeginCommand.CommandComplete += SessionBeginCommand_CommandComplete;

            RunnerCommand poll = new RunnerCommand
            {
                SerialCommand = sessionBeginCommand,
                Interval = new TimeSpan(0, 0, 0),
                LastRun = DateTime.Now
            };

            // The poll is registered under the key OnSessionBegin on the terminal, which runs it;
            // this class only reacts to its completions.
            castlesTerminal.AddRunnerCommand("OnSessionBegin", poll);
            // MinValue means the watchdog's first check finds the heartbeat expired, so the
            // terminal is marked offline until a real heartbeat arrives.
            LastHeartbeat = DateTime.MinValue;

            //Setup Heartbeat worker ...
            cts = new System.Threading.CancellationTokenSource();
            // LongRunning gives the endless loop its own thread instead of holding a pool thread,
            // and the 150-second argument is the pause between checks.
            heartbeatsWorker = Task.Factory.StartNew(() => RunHeartbeat(new TimeSpan(0, 0, 150)), cts.Token, TaskCreationOptions.LongRunning, scheduler);

        }

        /// <summary>
        /// Watchdog loop: because it checks every 150 seconds against a 300-second limit, a lost
        /// heartbeat is noticed between 300 and 450 seconds after the last one.
        /// </summary>
        private void RunHeartbeat(TimeSpan interval)
        {
            while (!cts.IsCancellationRequested)
            {
                try
                {
                    // Example: with the last heartbeat at t=0, a check at t=299 leaves the
                    // terminal online, and the next check at t=449 marks it offline.
                    if (DateTime.Now > (LastHeartbeat.AddSeconds(300)))
                    {
                        // These status fields are cleared, so the next heartbeat will differ from
                        // them and be logged as a change and written back.
                        castlesTerminal.Offline = true;
                        castlesTerminal.IpAddress = string.Empty;
                        castlesTerminal.CellularReception = 0;
                    }
                }
                catch (Exception ex)
                {
                    // The catch keeps the loop running after a failed pass, so one error does not
                    // stop offline detection.
                    logger.Error(ex, "An unhandled exception occurred while attempting to process Heartbeat Command");
                }

                // WaitOne returns as soon as the token is cancelled, so the loop exits promptly
                // instead of finishing a full interval.
                cts.Token.WaitHandle.WaitOne(interval);

            }
        }
        /// <summary>
        /// The fetch runs on a pool task so the constructor does not block on the terminal; the
        /// failure path in the completion handler calls this again to retry.
        /// </summary>
        private void RunGetSettings()
        {
            Task.Factory.StartNew(() =>
            {
                GetSettingsCommand getSettingsCommand = new GetSettingsCommand();
                // The handler unsubscribes itself on completion, so each retry's new command holds
                // only its own subscription.
                getSettingsCommand.CommandComplete += GetSettingsCommand_CommandComplete;
                castlesTerminal.SubmitCommand(getSettingsCommand);
            });
        }

        /// <summary>
        /// Compares each value the terminal reports with the configured one and submits a
        /// SetSettingsCommand only for values that differ; when the fetch fails it blocks and
        /// retries instead.
        /// </summary>
        private void GetSettingsCommand_CommandComplete(object sender, bool success)
        {
            GetSettingsCommand getSettingsCommand = (GetSettingsCommand)sender;
            getSettingsCommand.CommandComplete -= GetSettingsCommand_CommandComplete;
            var offlineCC = configurationService.GetValue(SettingNames.CREDITHANDLER_OFFLINECREDITCARDSALES, false);
            var retryInterval = configurationService.GetValue(SettingNames.CREDITHANDLER_LYNK_RETRYINTERVAL, 90);
            var maxRetries = configurationService.GetValue(SettingNames.CREDITHANDLER_LYNK_MAXNUMBERATTEMPTS, 3);
            var retries = configurationService.GetValue(SettingNames.CREDITHANDLER_LYNK_MAXNUMBERPIGGYBACKATTEMPTS, 3);
            if (success)
            {
                logger.Info("GetSerialNumberCommand retrieved serial number: " + getSettingsCommand.SerialNumber + " from the UPT1000 device");
                // The serial number is written only when it changed, so an unchanged serial costs
                // no write.
                if (castlesTerminal.SerialNumber != getSettingsCommand.SerialNumber)
                {
                    // Only update the serial number is different to save the database calls
                    logger.Info("Serial number updated to " + getSettingsCommand.SerialNumber);
                    castlesTerminal.SerialNumber = getSettingsCommand.SerialNumber;
                }
                if (offlineCC != getSettingsCommand.OfflineCC)
                {
                    logger.Info("Offline CC updated to " + (offlineCC ? "Enabled" : "Disabled"));
                    // The boolean is sent to the terminal as 1 or 0.
                    castlesTerminal.SubmitCommand(new SetSettingsCommand(GctSetting.OFFLINECC, offlineCC ? 1 : 0));
                }
                if (retryInterval != getSettingsCommand.RetryInterval)
                {
                    var value = retryInterval;
                    // Only 0 to 99 is sent as configured. For example, a configured 120 with the
                    // terminal at 45 sends 90, and a configured 50 sends 50.
                    if (retryInterval > 99 || retryInterval < 0)
                    {
                        logger.Info($"RetryInterval ({retryInterval} is not within range (0-99) setting to default 90");
                        value = 90;
                    }

                    logger.Info($"RetryInterval updated to {retryInterval}");
                    castlesTerminal.SubmitCommand(new SetSettingsCommand(GctSetting.RETRYINTERVAL, value));
                }
                if (maxRetries != getSettingsCommand.MaxRetries)
                {
                    var value = maxRetries;
                    // Only 0 to 9 is sent as configured; for example, a configured 12 sends 3.
                    if (maxRetries > 9 || maxRetries < 0)
                    {
                        logger.Info($"MaxRetries ({maxRetries} is not within range (0-9) setting to default 3");
                        value = 3;
                    }
                    logger.Info($"MaxRetries updated to {maxRetries}");
                    castlesTerminal.SubmitCommand(new SetSettingsCommand(GctSetting.MAXRETRIES, value));
                }
                if (retries != getSettingsCommand.PiggybackRetries)
                {
                    var value = retries;
                    // The same 0 to 9 range and fallback of 3 apply to piggyback retries.
                    if (retries > 9 || retries < 0)
                    {
                        logger.Info($"MaxPiggybackRetries ({retries} is not within range (0-9) setting to default 3");
                        value = 3;
                    }
                    logger.Info($"MaxPiggybackRetries updated to {retries}");
                    castlesTerminal.SubmitCommand(new SetSettingsCommand(GctSetting.PIGGYBACKRETRIES, value));
                }
            }
            else
            {
                logger.Error("CastlesPay - GetSettingsCommand exited without success - Retrying");
                // This blocks the completion callback's thread for 60 seconds before starting a
                // new fetch, and this method sets no limit on how many retries happen.
                Task.Delay(60000).Wait();
                RunGetSettings();
            }
        }

        /// <summary>
        /// Runs on each poll completion. A SUCCESS result is a swipe and HEARTBEAT refreshes
        /// terminal status; any other result and any unsuccessful run are only logged or ignored.
        /// </summary>
        private void SessionBeginCommand_CommandComplete(object sender, bool success)
        {

            if (success)
            {
                SessionBeginCommand getSessionCommand = (SessionBeginCommand)sender;

                if (getSessionCommand.Result == GCCastlesTransactionResult.SUCCESS)   //we actually got a swipe
                {
                    // A non-empty stored-value number means a stored-value card, and that number
                    // fills both Track2 and Track2Masked.
                    if (!string.IsNullOrEmpty(getSessionCommand.StoredValueCardNumber))
                    {
                        CardSwiped?.Invoke(this, new CardData() { CardType = CardType.STORED_VALUE, Track2Masked= getSessionCommand.StoredValueCardNumber, Track2= getSessionCommand.StoredValueCardNumber });
                        logger.Info("CastlesPay - GlobalConnect Card swipe detected: " + getSessionCommand.StoredValueCardNumber);
                    }
                    else
                    {
                        // A credit swipe carries only the label "Credit" and no track data,
                        // because the card is charged through the terminal's sale command.
                        CardSwiped?.Invoke(this, new CardData() { CardType = CardType.CREDIT, Track2Masked = "Credit"  });
                        logger.Info("CastlesPay - Credit Card swipe detected");
                    }
                }
                else if (getSessionCommand.Result == GCCastlesTransactionResult.HEARTBEAT)   //MobilDataStatus heartbeat
                {
                    // The timestamp is refreshed before the status fields, so the watchdog treats
                    // the terminal as alive from this moment on.
                    LastHeartbeat = DateTime.Now;
                    logger.Info($"CastlesPay - Heartbeat Offline:{(getSessionCommand.Offline ? "Y" : "N")} Pending:{getSessionCommand.PendingTransactions} IpAddress:{getSessionCommand.IpAddress} Reception:{getSessionCommand.CellularReception}");
                    // Each status field is written only when it changed, so the log records
                    // transitions and not every heartbeat.
                    if (castlesTerminal.Offline != getSessionCommand.Offline)
                    {
                        logger.Info("CastlesPay - Offline status changed to " + (getSessionCommand.Offline ? "Offline" : "Online") + " was " + (castlesTerminal.Offline ? "Offline" : "Online"));
                        castlesTerminal.Offline = getSessionCommand.Offline;
                    }
                    if (castlesTerminal.IpAddress != getSessionCommand.IpAddress)
                    {
                        logger.Info("CastlesPay - IpAddress changed to " + getSessionCommand.IpAddress + " was " + castlesTerminal.IpAddress);
                        castlesTerminal.IpAddress = getSessionCommand.IpAddress;
                    }
                    if (castlesTerminal.PendingTransactions != getSessionCommand.PendingTransactions)
                    {
                        logger.Info($"CastlesPay - PendingTransactions changed to {getSessionCommand.PendingTransactions} was {castlesTerminal.PendingTransactions}");
                        // The service is notified only when the count changed and is positive. A
                        // change from 0 to 2 notifies with 2, a repeated 2 does nothing, and a
                        // drop to 0 is stored without notice.
                        if (getSessionCommand.PendingTransactions > 0)
                        {
                            creditHandlerService.OnPendingOfflineTransactions(getSessionCommand.PendingTransactions);
                        }

                        castlesTerminal.PendingTransactions = getSessionCommand.PendingTransactions;
                    }
                    if (castlesTerminal.CellularReception != getSessionCommand.CellularReception)
                    {
                        logger.Info($"CastlesPay - CellularReception changed to {getSessionCommand.CellularReception} was {castlesTerminal.CellularReception}");
                        castlesTerminal.CellularReception = getSessionCommand.CellularReception;
                    }
                }
            }
            else
            {
                logger.Error("CastlesPay - SessionBeginCommand exited without successful card read");
            }
        }

        /// <summary>
        /// Submits a reset and returns at once; the outcome is only logged by
        /// ResetCommand_CommandComplete.
        /// </summary>
        public void RebootTerminal()
        {
            var resetTerminal = new ResetCommand();
            resetTerminal.CommandComplete += ResetCommand_CommandComplete;
            castlesTerminal.SubmitCommand(resetTerminal);
        }

        private void ResetCommand_CommandComplete(object sender, bool success)
        {
            if (success)
                logger.Info("CastlesPay - RebootTerminal command complete");
            else
                logger.Error("CastlesPay - RebootTerminal command failure");
        }
        public void BatchTransactions(List<TransactionDto> transactions)
        {
        }
        public bool IsBarcodePayment(string barcode)
        {
            // Barcode recognition is left entirely to the Heartland object.
            return heartland.IsBarcodePayment(barcode);
        }

        public bool HasBarcodePayment()
        {
            return true;
        }

        public void GetCardDataType(CardData cardData)
        {
        }

        /// <summary>
        /// NewAttempt runs before routing. Stored-value work goes to heartland, card sales go
        /// through the terminal, and the branches handled here save their result themselves.
        /// </summary>
        public void ProcessTransaction(TransactionDto transaction)
        {
            transaction.NewAttempt();
            switch (transaction.TransactionType)
            {
                case TransactionType.AUTH_PURCHASE:
                    transaction.CardSwipes.ForEach(x => GetCardDataType(x));

                    // Stored-value purchases bypass the terminal entirely.
                    if (transaction.IsStoredValue())
                    {
                        heartland.StoredValuePurchase(transaction);
                    }
                    else
                    {
                        // Only a positive grand total reaches the terminal; the transaction is
                        // flagged Offline before Purchase runs.
                        if (transaction.GetGrandTotal() > 0)
                        {
                            transaction.Offline = true;
                            Purchase(transaction);
                        }
                        else
                        {
                            //If Sale is zero dollar - do not send to BPS and dont record money taking ie emulate it being ok
                            transaction.TransactionId = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString();
                            transaction.TransactionResult = "SUCCESS - Zero amount transaction " + transaction.TransactionId;
                            transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                            // A transaction with a non-zero ReloadAmount is the card leg of a
                            // reload, so no sales record is written for it.
                            if (transaction.ReloadAmount == 0)//Add Sales record for transaction unless its a reload
                                transaction.SaveSalesToDB();
                            transaction.SaveToDb();
                        }
                    }
                    break;
                case TransactionType.BALANCE_INQUIRY:
                    heartland.StoredValueAccountDetails(transaction);
                    break;
                case TransactionType.RELOAD:
                    Reload(transaction);
                    break;
                // Reversals are handled only for stored-value transactions; any other reversal is
                // saved as FAILURE.
                case TransactionType.REVERSAL:
                    transaction.CardSwipes.ForEach(x => GetCardDataType(x));
                    if (transaction.IsStoredValue())
                    {
                        heartland.StoredValueReversal(transaction);
                    }
                    else
                    {
                        logger.Error($"OneCard - Transaction Type: {transaction.TransactionType.ToString()} - is not supported for OneCard");
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        transaction.SaveToDb();
                    }
                    break;
                case TransactionType.REDEEM_PROMO_CODE:
                    heartland.StoredValueRedeemPromoCode(transaction);
                    break;
                default:
                    // Any transaction type not listed above is saved as FAILURE without contacting
                    // the terminal or heartland.
                    logger.Error($"CastlesPay - Transaction Type: {transaction.TransactionType.ToString()} - is unknown");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    transaction.SaveToDb();
                    break;
            }
        }

        /// <summary>
        /// The amount sent to the terminal comes from GetSaleTotal().Total, while the result text
        /// shows GetGrandTotal formatted as currency.
        /// </summary>
        private void Purchase(TransactionDto transaction)
        {
            SaleTransactionCommand saleTransactionCommand = new SaleTransactionCommand(transaction.GetSaleTotal().Total);

            castlesTerminal.SubmitCommand(saleTransactionCommand);
            var stxAck = saleTransactionCommand.GetResponse();
            // The raw response bytes are logged in printable form to help trace terminal
            // exchanges.
            logger.Info(SerialCommandRunner.PrintByteArray(stxAck));
            // OFFLINE is accepted alongside SUCCESS, so a sale the terminal stores for later is
            // recorded here as successful.
            if (new List<GCCastlesTransactionResult>() { GCCastlesTransactionResult.SUCCESS, GCCastlesTransactionResult.OFFLINE }.Contains(saleTransactionCommand.Result))
            {
                transaction.TransactionId = saleTransactionCommand.TransactionId;
                // "c" formats the total as currency in the current culture; for example, 12.5
                // becomes "$12.50" under en-US.
                transaction.TransactionResult = "SUCCESS " + transaction.GetGrandTotal().ToString("c")  + " TxId:" + transaction.TransactionId;
                transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                if (transaction.ReloadAmount == 0)//Add Sales record for transaction unless its a reload
                    transaction.SaveSalesToDB();
                transaction.SaveToDb();
            }
            else
            {
                // The failure text carries the terminal's result name and the formatted total, and
                // no TransactionId is set.
                transaction.TransactionResult = "FAILURE " + saleTransactionCommand.Result.ToString() + " " + transaction.GetGrandTotal().ToString("c");
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                transaction.SaveToDb();
            }
        }

        /// <summary>
        /// Submits a zero-amount sale command and does not read its response or Result.
        /// </summary>
        public void ClearCardSwipe()
        {
            SaleTransactionCommand saleTransactionCommand = new SaleTransactionCommand(0);
            castlesTerminal.SubmitCommand(saleTransactionCommand);
            logger.Info("ClearCardSwipe Command Issued");
        }

        /// <summary>
        /// Can take more than one call per card reload. The first call creates and submits a
        /// dependent card sale and leaves the reload waiting. A later call that finds that sale at
        /// SUCCESS sends the reload, and one that finds it at FAILURE fails the reload.
        /// </summary>
        private void Reload(TransactionDto transaction)
        {
            try
            {
                if (transaction.ReloadAmount > 0 )
                {
                    // The dependent sale is created only once, when none exists yet and the reload
                    // is not paid in cash.
                    if (transaction.ReloadTransaction == null && transaction.TransactionMethod != TransactionMethod.CASH)
                    {
                        //This is a Reload transaction with a credit card payment - only request authorisation - dont upload, it will upload with the reload
                        //Process the transaction as a sale
                        transaction.CardSwipes.ForEach(x => GetCardDataType(x));

                        // The dependent sale's non-zero ReloadAmount keeps Purchase from writing a
                        // sales record for it.
                        transaction.ReloadTransaction = new TransactionDto()
                        {
                            Status = CreditHandlerTransactionStatus.SUBMITTED,
                            TransactionMethod = TransactionMethod.CARD,
                            Sale = new Sale()
                            {
                                TransactionDate = DateTime.Now,
                                PaymentTypeId = PaymentTypes.Card,
                                GrandTotal = transaction.ReloadAmount,
                                SaleItems = new List<SaleItem>() { new SaleItem() { Price = transaction.ReloadAmount, Quantity = 1, ProductName = "Heartland - Stored Value Reload", ProductCode = "StoredValueReload"} }
                            },
                            TransactionType = TransactionType.AUTH_PURCHASE,
                            ReloadAmount = transaction.ReloadAmount,
                            Offline = transaction.Offline
                        };

                        //Save the card transaction
                        transaction.ReloadTransaction.SaveToDb();
                        // The link is set after the dependent is saved, and the reload then shares
                        // the dependent's Sale object.
                        transaction.ReloadTransactionId = transaction.ReloadTransaction.Id;
                        transaction.Sale = transaction.ReloadTransaction.Sale;
                        // The card leg goes to the service instead of being processed inline, so
                        // this call does not wait for approval.
                        creditHandlerService.SubmitTransaction(transaction.ReloadTransaction);
                    }

                    bool processRequest = false;

                    // The device serial number sent with the reload is the configured NAME
                    // setting, not the terminal's serial number.
                    var reloadRequest = new ReloadDto()
                    {
                        card_number = transaction.GetStoredValueCardNumber(),
                        external_reference_id = Guid.NewGuid().ToString(), //must be a new request id each time
                        amount = transaction.ReloadAmount,
                        device_serial_number = configurationService.GetValue(SettingNames.NAME)
                    };

                    //If its a cash reload - just go and and send the load request
                    if (transaction.TransactionMethod == TransactionMethod.CASH)
                    {
                        reloadRequest.load_type = "cash";
                        processRequest = true;
                    }
                    else
                    {
                        reloadRequest.load_type = "card";

                        // The null-conditional yields null when no dependent sale exists. In that
                        // case neither status branch matches, and only the PROCESSING check below
                        // can apply.
                        if (transaction.ReloadTransaction?.Status == CreditHandlerTransactionStatus.SUCCESS)
                        {
                            //if sale was successful send the load request
                            processRequest = true;
                            logger.Info($"Heartland Reload: ID:{transaction.Id} Dependent Credit Card Transaction has been approved ID:{transaction.ReloadTransactionId} Amount:{transaction.ReloadTransaction.ReloadAmount:c}");
                        }
                        else if (transaction.ReloadTransaction?.Status == CreditHandlerTransactionStatus.FAILURE)
                        {
                            //Otherwise if failed fail the whol transaction
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            // The failure note is appended to any result text the transaction
                            // already has.
                            transaction.TransactionResult += $"Heartland Reload Failure: Dependent CreditSale transaction ID:({transaction.ReloadTransaction.Id}) failure";
                            transaction.SaveToDb();
                        }
                        else if (transaction.Status == CreditHandlerTransactionStatus.PROCESSING)
                        {
                            transaction.Status = CreditHandlerTransactionStatus.SUBMITTED;
                            transaction.SaveToDb();
                        }
                    }

                    // Only the cash path and an approved card leg reach this point; heartland
                    // records the reload's outcome.
                    if (processRequest)
                    {
                        //send the reload request
                        heartland.SendReload(transaction, reloadRequest);

                    }

                }
                else
                {
                    // A zero or negative reload amount fails the transaction before any card or
                    // Heartland request is made.
                    logger.Error("StoredValueLoad Error - No Reload Amount specified");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    transaction.SaveToDb();
                }

            }
            catch (Exception ex)
            {
                // The exception is only logged, and the transaction's status is neither changed
                // nor saved here.
                logger.Error(ex, "StoredValueLoad Error - An unhandled exception has occurred while trying to reload a stored value card");
            }
        }

        /// <summary>
        /// These capability methods return fixed values and do not query the terminal or
        /// configuration.
        /// </summary>
        public bool HasPromotionCodes()
        {
            return true;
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
            return false;
        }
        public bool HasAccountManagement()
        {
            return true;
        }
    }
}
