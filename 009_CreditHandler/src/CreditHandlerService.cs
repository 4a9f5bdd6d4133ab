/*
 * Queues payment and stored-value transactions, saves each one to the database, and drives them
 * through a pluggable client on background tasks. It also keeps a local balance table so purchases
 * and reloads can go ahead while offline. Start restores unfinished rows into a stack, then runs a
 * supervisor that restarts a processing loop and a batch loop whenever either one stops.
 * SubmitTransaction saves an item as SUBMITTED and pushes it onto inboundTransactions; the
 * processing loop moves items one per pass into the working list, hands eligible ones to Client,
 * and drops finished ones after updating local balances and raising failure events. Local balances
 * are keyed by the SHA-256 hex digest of the stored value card number, not the number itself.
 */
using ConfigurationService;
using CreditHandler.Helpers;
using DatabaseService;
using DeviceService;
using DeviceService.Devices;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace CreditHandler
{
    /// <summary>
    /// The loops and pass-through methods dereference Client without a null check, so
    /// SetCreditHandlerClient has to run before they reach it.
    /// </summary>
    public class CreditHandlerService : iCreditHandlerService
    {
        
        /// <summary>
        /// Static, so it is shared by every instance; Start replaces it and Stop cancels it. All
        /// three loops poll it and block on its WaitHandle, so cancelling wakes them at once rather
        /// than after their 30 second, 10 minute or 250 millisecond waits.
        /// </summary>
        private static CancellationTokenSource cts;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Number of offline items in the last non-empty pending set, written by the processing
        /// loop and read by the batch loop on another thread; it is only assigned when something is
        /// pending, so it keeps its last value after the queue drains.
        /// </summary>
        private int pendingProcessingCount = 0;
        /// <summary>
        /// The default thread-pool scheduler; with LongRunning each loop is given its own thread
        /// rather than occupying a pool worker.
        /// </summary>
        private static TaskScheduler scheduler = TaskScheduler.Default;

        /// <summary>
        /// Can be swapped at any time through SetCreditHandlerClient; every call site reads the
        /// property afresh rather than caching it.
        /// </summary>
        public iCreditHandlerClient Client { get; private set; }

        /// <summary>
        /// TransactionFailure is raised by the processing loop and PendingOfflineTransactions by
        /// the batch loop; the other events fire only through the On* and ReverseTransaction
        /// methods.
        /// </summary>
        public event EventHandler<string> ClientFailure;
        public event EventHandler<string> TransactionFailure;
        public event EventHandler<string> TransactionReversed;
        public event EventHandler<string> PendingOfflineTransactions;
        public event EventHandler<string> AuthorizationFailure;

        private const string SERVICE_NAME = "Credit Handler Service";
        private iDeviceService deviceService;
        private ConfigurationService.iConfigurationService configurationService;
        /// <summary>
        /// Working set that the processing and batch loops scan; adds and removes take a lock on
        /// this list, and GetPendingTransactions expects its caller to hold that lock.
        /// </summary>
        private List<TransactionDto> transactions;
        /// <summary>
        /// A stack, so the newest submission is moved first; submitting A then B moves B on one
        /// pass and A on the next. Order here does not decide run order, because pending items are
        /// sorted by TransactionDate.
        /// </summary>
        private Stack<TransactionDto> inboundTransactions;

        /// <summary>
        /// Only stores dependencies; no database access or tasks start until Start.
        /// </summary>
        public CreditHandlerService(iDeviceService deviceService, ConfigurationService.iConfigurationService configurationService)
        {
            this.deviceService = deviceService;
            this.configurationService = configurationService;
            transactions = new List<TransactionDto>();
            inboundTransactions = new Stack<TransactionDto>();
        }

        /// <summary>
        /// Restoration runs synchronously before any loop starts, so restored items are already
        /// waiting in inboundTransactions; InitTransactions has no catch, so a database error there
        /// propagates out of Start and no loop is started.
        /// </summary>
        public void Start()
        {
            InitTransactions();
            cts = new CancellationTokenSource();
            Task.Factory.StartNew(() => DoWork(), cts.Token, TaskCreationOptions.LongRunning, scheduler);
        }
        public void Stop()
        {
            // Relies on Start having created cts; the loops see the request on their next check or
            // wake from their wait.
            cts.Cancel();
        }

        public void SetCreditHandlerClient(iCreditHandlerClient client)
        {
            Client = client;
        }

        /// <summary>
        /// Copies the stored value state reported on a finished transaction into the local balance
        /// row. Nothing happens without a card number. A missing row is created; an existing row
        /// gets changed AccountId, Amount and Attributes. Errors are logged and swallowed so one
        /// bad row cannot stop the processing loop from removing finished items.
        /// </summary>
        private void UpdateOfflineBalance(TransactionDto transaction)
        {
            try
            {
                if (!string.IsNullOrEmpty(transaction.GetStoredValueCardNumber()))
                {

                    using (SHA256 SHA256 = SHA256.Create())
                    {
                        using(EfDbContext db = new EfDbContext())
                        {
                            //Get the message digest
                            StringBuilder sb = new StringBuilder();
                            Encoding enc = Encoding.UTF8;
                            // Each of the 32 digest bytes becomes two lowercase hex characters,
                            // giving a 64-character key; GetOfflineBalance builds the key the same
                            // way, so both methods find the same row.
                            SHA256.ComputeHash(enc.GetBytes(transaction.GetStoredValueCardNumber())).ToList().ForEach(x => sb.Append(x.ToString("x2")));

                            //Get the hash string
                            string hashString = sb.ToString();
                            // If several rows share a hash, the first one returned is used.
                            var dbBalance = db.Balances.Where(b => b.Hash == hashString).FirstOrDefault();

                            // Without attributes the whole update is skipped, even when the
                            // reported balance differs from the stored one.
                            if (transaction.StoredValueInfo?.Attributes != null)
                            {
                                // Serialized once here so the stored text can be compared with it;
                                // the comparison is on text, so the same keys in a different order
                                // count as a change and go through the merge below.
                                var attributes = JsonConvert.SerializeObject(transaction.StoredValueInfo.Attributes);
                                if (dbBalance == null)
                                {
                                    //if the balance doesn't exist, add it
                                    dbBalance = new Balance
                                    {
                                        Hash = hashString,
                                        AccountId = transaction.StoredValueInfo.AccountId,
                                        Amount = transaction.StoredValueInfo.Balance,
                                        Attributes = attributes,
                                        LastUpdated = DateTime.Now,
                                        Created = DateTime.Now
                                    };
                                    db.Balances.Add(dbBalance);
                                }
                                else
                                {
                                    //if the balance exists, see if anything has changed
                                    bool update = false;
                                    if (dbBalance.AccountId != transaction.StoredValueInfo.AccountId)
                                    {
                                        dbBalance.AccountId = transaction.StoredValueInfo.AccountId;
                                        update = true;
                                    }
                                    if (dbBalance.Amount != transaction.StoredValueInfo.Balance)
                                    {
                                        dbBalance.Amount = transaction.StoredValueInfo.Balance;
                                        update = true;
                                    }
                                    //if our attributes are null, update with the txn attributes
                                    if (string.IsNullOrEmpty(dbBalance.Attributes))
                                    {
                                        dbBalance.Attributes = JsonConvert.SerializeObject(transaction.StoredValueInfo.Attributes);
                                        update = true;
                                    }
                                    //if they don't match then we need to check keys to make sure we have all of the data we currently want
                                    else if (dbBalance.Attributes != attributes)
                                    {
                                        // Stored attributes must deserialize as string to string;
                                        // stored keys the transaction lacks are copied into the
                                        // transaction's own dictionary, so the transaction object
                                        // is changed too. Example: stored {"a":"1","b":"2"} and
                                        // incoming {"a":"9"} give {"a":"9","b":"2"}, because
                                        // incoming values win.
                                        var dbAttributes = JsonConvert.DeserializeObject<Dictionary<string, string>>(dbBalance.Attributes);
                                        foreach (var key in dbAttributes)
                                        {
                                            if (!transaction.StoredValueInfo.Attributes.TryGetValue(key.Key, out _))
                                            {
                                                transaction.StoredValueInfo.Attributes[key.Key] = key.Value;
                                            }
                                        }
                                        dbBalance.Attributes = JsonConvert.SerializeObject(transaction.StoredValueInfo.Attributes);
                                        update = true;
                                    }
                                    // LastUpdated moves only when a field changed; SaveChanges
                                    // below still runs and writes nothing for an unchanged tracked
                                    // row.
                                    if (update)
                                    {
                                        //at least one dbbalance value was updated
                                        dbBalance.LastUpdated = DateTime.Now;
                                    }
                                }
                                db.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while attempting to record offline balance");
            }
        }

        /// <summary>
        /// Adds the reload amount to the local balance and mirrors the new total onto the
        /// transaction. Returns false when GetOfflineBalance yields nothing (offline sales off,
        /// lookup error, or a negative default balance) or when anything throws.
        /// </summary>
        public bool ReloadOffline(TransactionDto transaction)
        {
            bool offlineReload = false;
            try
            {
                Balance balance = GetOfflineBalance(transaction.GetStoredValueCardNumber());
                using (EfDbContext db = new EfDbContext())
                {
                    if (balance != null)
                    {
                        // GetOfflineBalance loaded the row in its own, now disposed, context;
                        // attaching it here lets this context detect the Amount and LastUpdated
                        // edits and save them.
                        db.Balances.Attach(balance);
                        // Example: a stored 5.00 plus a reload of 20.00 gives 25.00, written both
                        // to the row and to StoredValueInfo.Balance.
                        var updatedBalance = balance.Amount + transaction.ReloadAmount;
                        logger.Info("Local Account Balance - Incrementing Existing - " + balance.Amount.ToString("c") + " + " + transaction.ReloadAmount.ToString("c") + " = " + updatedBalance.ToString("c"));
                        transaction.StoredValueInfo.Balance = balance.Amount = updatedBalance;
                        balance.LastUpdated = DateTime.Now;
                        db.SaveChanges();
                        offlineReload = true;
                    }
                }
            }
            catch(Exception ex)
            {

                logger.Error(ex, "Unhandled exception has occurred while attempting to update offline balance from reload");
            }

            return offlineReload;
        }

        /// <summary>
        /// Looks up the local balance for a credential by its SHA-256 hex digest, creating a
        /// temporary row when none exists. Returns null when offline sales are off, when the lookup
        /// throws, or when no row exists and the default balance setting is negative. The returned
        /// entity belongs to a context that is disposed on return, so callers attach it to their
        /// own context before changing it.
        /// </summary>
        public Balance GetOfflineBalance(string credential)
        {
            Balance offlineBalance = null;

            // Both settings are read on every call rather than once at startup.
            bool offlineSales = configurationService.GetValue(SettingNames.CREDITHANDLER_OFFLINESALES, false);
            decimal offlineSalesDefaultBalance = configurationService.GetValue(SettingNames.CREDITHANDLER_OFFLINESALESDEFAULTBALANCE, 0M);
            try
            {
                if (offlineSales)
                {
                    using (SHA256 SHA256 = SHA256.Create())
                    {
                        using (EfDbContext db = new EfDbContext())
                        {
                            //Get the message digest
                            StringBuilder sb = new StringBuilder();
                            Encoding enc = Encoding.UTF8;
                            SHA256.ComputeHash(enc.GetBytes(credential)).ToList().ForEach(x => sb.Append(x.ToString("x2")));

                            //Get the hash string
                            string hashString = sb.ToString();
                            offlineBalance = db.Balances.Where(b => b.Hash == hashString).FirstOrDefault();
                            if(offlineBalance == null)
                            {
                                // A zero default still creates a row; only a negative setting
                                // stops creation. Example: a default of 10 gives an unknown card a
                                // saved 10.00 row, which later lookups then find.
                                if(offlineSalesDefaultBalance >= 0)
                                {
                                    logger.Info("Offline Balance not found, Setting temp balance to " + offlineSalesDefaultBalance.ToString("c"));
                                    offlineBalance = new Balance
                                    {
                                        AccountId = string.Empty,  //Not linked yet, this is a temporary balance only
                                        Hash = hashString,
                                        Amount = offlineSalesDefaultBalance,
                                        LastUpdated = DateTime.Now,
                                        Created = DateTime.Now,
                                    };
                                    // Saved straight away, so ReloadOffline and PurchaseOffline,
                                    // which attach this entity to a new context, update an
                                    // existing row instead of inserting a duplicate.
                                    db.Balances.Add(offlineBalance);
                                    db.SaveChanges();
                                }
                            }
                            else
                            {
                                logger.Info("Offline Balance found, current balance is " + offlineBalance.Amount.ToString("c"));
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {

                logger.Error(ex, "An unhandled exception has occurred while Retreiving Offline Balance");
            }
            return offlineBalance;
        }

        /// <summary>
        /// Subtracts the grand total from the local balance, with no floor, and replaces
        /// StoredValueInfo with the new state. Example: 8.00 minus 12.50 leaves -4.50, and the
        /// purchase still returns true. Returns false when no balance is available or on any
        /// exception.
        /// </summary>
        public bool PurchaseOffline(TransactionDto transaction)
        {
            bool offlinePurchase = false;
            try
            {
                Balance balance = GetOfflineBalance(transaction.GetStoredValueCardNumber());
                if (balance != null)
                {
                    using (EfDbContext db = new EfDbContext())
                    {
                        var grandTotal = transaction.GetGrandTotal();
                        logger.Info("Reducing offline balance for this purchase " + balance.Amount.ToString("c") + " - " + grandTotal.ToString("c") + " = " + (balance.Amount - grandTotal).ToString("c"));

                        // Attached for the same reason as in ReloadOffline, so the decrement is
                        // tracked and saved.
                        db.Balances.Attach(balance);
                        balance.Amount -= transaction.GetGrandTotal();
                        balance.LastUpdated = DateTime.Now;
                        
                        db.SaveChanges();
                    }

                    // Built from the in-memory entity after its context is gone, so it reflects
                    // the amount just saved.
                    transaction.StoredValueInfo = balance.ToAccountInfo();
                    offlinePurchase = true;
                }
            }
            catch(Exception ex)
            {
                logger.Error(ex, "Unhandled exception has occurred while attempting to update offline balance from purchase");
            }
            return offlinePurchase;
        }

        /// <summary>
        /// Rebuilds the in-memory queue from the database at startup. Unfinished rows past the
        /// lifetime are failed first. It then gathers card reloads (only when offline card sales
        /// are on), cash reloads (always) and purchases (only when offline sales are on). Every
        /// gathered row is marked offline and converted, card reloads are linked to their funding
        /// transaction, and each item not already in memory is resubmitted.
        /// </summary>
        private void InitTransactions()
        {
            List<DatabaseService.Transaction> databaseTransactions = new List<DatabaseService.Transaction>();
            // Statuses are stored as the enum's text, so matching uses ToString; PROCESSING rows
            // left by a previous run are treated as unfinished and retried.
            List<string> retryStatusStrings = new List<string>() { CreditHandlerTransactionStatus.SUBMITTED.ToString(), CreditHandlerTransactionStatus.PROCESSING.ToString() };

            using (var db = new EfDbContext())
            {
                #region Check Transaction LifeTime
                // The fallback here is 0, which skips expiry at startup, whereas
                // GetPendingTransactions falls back to 30 days when the setting is absent.
                int maxLifeTime = configurationService.GetValue(ConfigurationService.SettingNames.CREDITHANDLER_MAXLIFETIME, 0);
                if (maxLifeTime > 0)
                {
                    // Example: a lifetime of 7 sets the cutoff seven days before now, and any
                    // unfinished row dated earlier is marked FAILURE and saved.
                    DateTime cutoff = DateTime.Now.AddDays(-maxLifeTime);
                    List<DatabaseService.Transaction> expiredDbTransactions = db.Transactions.Where(x => retryStatusStrings.Contains(x.Status) && x.TransactionDate < cutoff).ToList();
                    if (expiredDbTransactions.Any())
                    {
                        logger.Info(string.Format("Marking {0} transactions as Failed that have exceeded Max Lifetime", expiredDbTransactions.Count));
                        expiredDbTransactions.ForEach(x => x.Status = CreditHandlerTransactionStatus.FAILURE.ToString());
                        db.SaveChanges();
                    }
                }
                #endregion

                #region GrabbingOfflineCCReloadDataForDB
                // Credit card reloads are restored only when offline card sales are enabled.
                if (configurationService.GetValue(ConfigurationService.SettingNames.CREDITHANDLER_OFFLINECREDITCARDSALES, false))
                {
                    var ccReloadDbTransactions = db.Transactions.Where(t => t.TransactionType == TransactionType.RELOAD.ToString() && t.TransactionMethod == TransactionMethod.CARD.ToString() && (retryStatusStrings.Contains(t.Status))).ToList();
                    if (ccReloadDbTransactions.Any())
                    {
                        logger.Info(string.Format("CreditHandlerService InitTransactions - There are {0} OfflineReloads (CASH) retrieved from DB for processing", ccReloadDbTransactions.Count));
                        databaseTransactions.AddRange(ccReloadDbTransactions);
                    }
                }
                #endregion
                #region GrabbingOfflineReloadDataFromDB
                // Cash reloads are restored regardless of settings.
                var reloadDbTransactions = db.Transactions.Where(t => t.TransactionType == TransactionType.RELOAD.ToString() && t.TransactionMethod == TransactionMethod.CASH.ToString() && (retryStatusStrings.Contains(t.Status))).ToList();
                
                if (reloadDbTransactions.Any())
                {
                    logger.Info(string.Format("CreditHandlerService InitTransactions - There are {0} OfflineReloads (CASH) retrieved from DB for processing", reloadDbTransactions.Count));
                    databaseTransactions.AddRange(reloadDbTransactions);
                }
                #endregion

                #region Decline Offline Purchase Transactions
                if (configurationService.GetValue(ConfigurationService.SettingNames.CREDITHANDLER_OFFLINESALES, false))
                {
                    // Purchases of any payment method are restored when offline sales are enabled.
                    List<DatabaseService.Transaction> offlinePurchases = db.Transactions.Where(t => t.TransactionType == TransactionType.AUTH_PURCHASE.ToString() && (retryStatusStrings.Contains(t.Status))).ToList();
                    if (offlinePurchases.Any())
                    {
                        logger.Info(string.Format("CreditHandlerService InitTransactions - There are {0} OfflineReloads (CASH) retrieved from DB for processing", offlinePurchases.Count));
                        databaseTransactions.AddRange(offlinePurchases);
                    }
                }
                #endregion

                if (databaseTransactions.Any())
                {
                    //All Transactions restored from DB are Offline Transactions
                    databaseTransactions.ForEach(x => x.Offline = true);

                    var dtos = databaseTransactions.LoadFromDb();

                    //CreditCardReloadsSpecialHandling
                    foreach (var o in dtos.Where(x => x.TransactionType == TransactionType.RELOAD && x.ReloadTransactionId != 0).ToList())
                    {
                        // The linked transaction is first sought among the restored items, then in
                        // the database, since its status may fall outside the restore set.
                        var t = dtos.Where(x => x.Id == o.ReloadTransactionId).FirstOrDefault();
                        if (t == null)
                        {
                            var t1 = db.Transactions.Where(tr => tr.Id == o.ReloadTransactionId).FirstOrDefault();
                            if (t1 != null)
                            {
                                t = t1.LoadFromDb();
                                o.ReloadTransaction = t;
                            }
                            else
                            {
                                //Can't really do much with a cc reload without a cc purchase, fail it
                                logger.Error(string.Format("InitTransactions - ID:{0} Credit Card reload missing dependent transaction - cannot continue", o.Id));
                                // Marked FAILURE, saved, and dropped from dtos so it is never
                                // resubmitted.
                                o.Status = CreditHandlerTransactionStatus.FAILURE;
                                o.SaveToDb();
                                dtos.Remove(o);
                            }
                        }
                        else
                        {
                            o.ReloadTransaction = t;
                        }

                    }

                    // SubmitTransaction resets each restored item that is not already held in memory
                    // to SUBMITTED and saves it again before queueing it.
                    lock (inboundTransactions)
                    lock (transactions)
                    {
                        // Items already present by Id are skipped, which matters when transactions
                        // were submitted before Start. Locks are taken inboundTransactions first,
                        // then transactions, the same order the processing loop uses, so the two
                        // cannot deadlock against each other.
                        dtos.Where(x => !transactions.Any(t => t.Id == x.Id) && !inboundTransactions.Any(t => t.Id == x.Id)).ToList().ForEach(x => SubmitTransaction(x));
                    }
                }
            }

        }
        
        /// <summary>
        /// Supervises the two worker loops. Every 30 seconds any task not Running or WaitingToRun
        /// is replaced with a new one. The workers only return on cancellation, so a restart
        /// follows an exception escaping a loop; the processing loop has no catch, so a throw from
        /// Client.ProcessTransaction ends it until the next check.
        /// </summary>
        private void DoWork()
        {
            Task runTransactionsTask = null;
            Task closeBatchTask = null;
            List<TaskStatus> acceptableTaskStatuses = new List<TaskStatus> { TaskStatus.Running, TaskStatus.WaitingToRun };

            while (!cts.IsCancellationRequested)
            {
                if(runTransactionsTask == null  || !acceptableTaskStatuses.Contains(runTransactionsTask.Status))
                {
                    if (runTransactionsTask != null)
                    {
                        logger.Warn("CreditHandler RunTransactions Task is not running, Status:" + (runTransactionsTask == null ? "NULL" : runTransactionsTask.Status.ToString()) + ", Restarting Task...");
                    }
                    runTransactionsTask = Task.Factory.StartNew(() => TransactionProcessor(), cts.Token, TaskCreationOptions.LongRunning, scheduler);
                    logger.Info("CreditHandler RunTransactions Task started");
                }

                if (closeBatchTask == null || !acceptableTaskStatuses.Contains(closeBatchTask.Status))
                {
                    if (closeBatchTask != null)
                    {
                        logger.Warn("CreditHandler CloseBatch Task is not running, Status:" + (runTransactionsTask == null ? "NULL" : closeBatchTask.Status.ToString()) + ", Restarting Task...");
                    }
                    closeBatchTask = Task.Factory.StartNew(() => BatchProcessor(), cts.Token, TaskCreationOptions.LongRunning, scheduler);
                    logger.Info("CreditHandler RunTransactions Task started");
                }
                // Returns early when Stop cancels, so shutdown does not wait the full 30 seconds.
                cts.Token.WaitHandle.WaitOne(new TimeSpan(0,0,30));
            }
        }

        /// <summary>
        /// Every 10 minutes, hands all OPENAUTH transactions to Client.BatchTransactions and
        /// re-raises the pending offline count. The wait sits inside the try, so after an exception
        /// the next pass starts at once rather than after 10 minutes.
        /// </summary>
        private void BatchProcessor()
        {
            List<TransactionDto> batches = new List<TransactionDto>();
            while (!cts.IsCancellationRequested)
            {
                try
                {
                    
                    // OPENAUTH items are not removed by the processing loop, which only drops
                    // SUCCESS and FAILURE, so they are batched again on each pass while they keep
                    // that status.
                    batches = transactions.Where(x => x != null && x.Status == CreditHandlerTransactionStatus.OPENAUTH).ToList();
                    if (batches.Any())
                    {
                        Client.BatchTransactions(batches);
                        logger.Info(string.Format("CreditHandler - BatchProcesses - Processed {0} batches", batches.Count()));

                    }
                    if (pendingProcessingCount > 0)
                    {
                        PendingOfflineTransactions?.Invoke(this, string.Format("There are {0} offline transactions pending", pendingProcessingCount));
                    }
                    cts.Token.WaitHandle.WaitOne(TimeSpan.FromMinutes(10));

                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Close Batches - An unhandled exception has occurred");
                }
            }
        }

        /// <summary>
        /// Runs about every 250 milliseconds. Each pass moves at most one inbound item into the
        /// working list, removes finished items, then passes eligible ones to the client. A burst
        /// of N submissions therefore needs N passes to enter, and each pass also includes the time
        /// of the synchronous client calls.
        /// </summary>
        public void TransactionProcessor()
        {
            List<TransactionDto> pendingTransactions = new List<TransactionDto>();
            List<CreditHandlerTransactionStatus> completedStatuses = new List<CreditHandlerTransactionStatus> { CreditHandlerTransactionStatus.FAILURE, CreditHandlerTransactionStatus.SUCCESS };

            while (!cts.IsCancellationRequested)
            {
                lock (inboundTransactions)
                {
                    if (inboundTransactions.Count() > 0)
                    {
                        // One item per pass, taken while inboundTransactions is locked, with
                        // transactions locked inside it.
                        lock (transactions) transactions.Add(inboundTransactions.Pop());
                    }
                }
                if (transactions.Any())
                {
                    //Clear out old transactions
                    var removeTransactions = transactions.Where(x => x != null && completedStatuses.Contains(x.Status)).ToList();

                    if (removeTransactions.Any())
                    {
                        logger.Info(string.Format("{0} - TransactionProcessor - There are {1} finished transactions that are being removed", SERVICE_NAME, removeTransactions.Count()));
                        removeTransactions.ForEach(x =>
                        {
                            logger.Info(string.Format("{0} - Transaction Id: {1} Type: {2}", SERVICE_NAME, x.Id, x.TransactionType.ToString()));
                        });

                        // Local balances are synced from finished items before they are removed,
                        // so the reported StoredValueInfo is not lost.
                        if (configurationService.GetValue(ConfigurationService.SettingNames.CREDITHANDLER_OFFLINESALES, false))
                        {
                            removeTransactions.ForEach(x => UpdateOfflineBalance(x));
                        }
                        //fire message to anyone who is listening;
                        var failedTransactions = removeTransactions.Where(x => x.Status == CreditHandlerTransactionStatus.FAILURE).ToList();
                        failedTransactions.ForEach(x => TransactionFailure?.Invoke(this, string.Format("Transaction ID: {0} {1} Failed, Attempts: {2}, Offline: {3}, PaymentType: {4}, AccountId: {5}, Insufficient Funds: {6}, Detail: {7}", x.Id, x.TransactionType.ToString(), x.NumberOfAttempts, x.Offline ? "Yes" : "No", x.TransactionMethod.ToString(), x.StoredValueInfo?.AccountId, x.InsufficientFunds ? "Yes" : "No", x.TransactionResult)));
                        lock (transactions) removeTransactions.ForEach(x => transactions.Remove(x));
                    }
                    //Process transactions that are ready to run
                    lock (transactions) pendingTransactions = GetPendingTransactions();

                    if (pendingTransactions.Any())
                    {
                        logger.Info(string.Format("{0} - TransactionProcessor - There are {1} submitted transactions that are pending processing", SERVICE_NAME, transactions.Count));
                        // Only offline items count; the batch loop reports this number every 10
                        // minutes.
                        pendingProcessingCount = pendingTransactions.Where(x => x.Offline).Count();
                        pendingTransactions.ForEach( x => logger.Info(string.Format("{0} - Transaction Id: {1} Type: {2}", SERVICE_NAME, x.Id, x.TransactionType.ToString())));
                        // The status each item has after the client call decides the next pass:
                        // SUCCESS or FAILURE removes it, OPENAUTH puts it in the batch, and
                        // SUBMITTED makes it a candidate again.
                        pendingTransactions.ForEach(x => Client.ProcessTransaction(x));
                    }
                }

                cts.Token.WaitHandle.WaitOne(TimeSpan.FromMilliseconds(250));
            }
        }

        /// <summary>
        /// Status is forced to SUBMITTED whatever it was before, and the row is saved before
        /// queueing, so a restart can restore the item. If SaveToDb throws, the item is not queued.
        /// </summary>
        public void SubmitTransaction(TransactionDto transaction)
        {
            //Always write transactions to DB first
            using (var db = new EfDbContext())
            {
                transaction.Status = CreditHandlerTransactionStatus.SUBMITTED;
                transaction.SaveToDb();
                lock (inboundTransactions) inboundTransactions.Push(transaction);
            }
        }

        /// <summary>
        /// This and the following capability and card-data members forward directly to Client.
        /// </summary>
        public bool IsBarcodePayment(string barcode)
        {
            return Client.IsBarcodePayment(barcode);
        }

        public bool HasBarcodePayment()
        {
            return  Client.HasBarcodePayment();
        }

        public bool HasPromotionCodes()
        {
            return Client.HasPromotionCodes();
        }

        public bool HasFingerprint() => Client.HasFingerprint();

        public bool HasNFC() => Client.HasNFC();

        public void GetCardDataType(CardData cardData)
        {
            Client.GetCardDataType(cardData);
        }

        /// <summary>
        /// For the client type tested here, the count comes from the terminal device in
        /// deviceService. Otherwise it runs GetPendingTransactions, which can also mark and save
        /// expired or over-retried items as FAILURE.
        /// </summary>
        public int GetPendingTransactionsCount()
        {
            if (Client is CastlesPay)
                return deviceService.GetDevice<iCastlesTerminal>().PendingTransactions;

            lock (transactions) return GetPendingTransactions().Count;
        }

        /// <summary>
        /// Caller must hold the lock on transactions. It scans SUBMITTED items oldest first and
        /// returns those due now. It also marks and saves FAILURE for items past their lifetime or
        /// retry limit, offline balance inquiries, and offline card purchases when the client lacks
        /// offline card support; those are removed on a later pass. Defaults are 3000 attempts, 30
        /// days and 300 seconds.
        /// </summary>
        private List<TransactionDto> GetPendingTransactions()
        {
            //Process transactions that are ready to run
            List<TransactionDto> pendingTransactions = new List<TransactionDto>();
            var maxRetries = configurationService.GetValue(ConfigurationService.SettingNames.CREDITHANDLER_MAXNUMBEROFATTEMPTS, 3000);
            var maxLifetime = configurationService.GetValue(ConfigurationService.SettingNames.CREDITHANDLER_MAXLIFETIME, 30);
            var offlineRetryInterval = configurationService.GetValue(ConfigurationService.SettingNames.CREDITHANDLER_RETRYINTERVALSECONDS, 300);

            foreach (var transaction in transactions.Where(x => x.Status == CreditHandlerTransactionStatus.SUBMITTED).OrderBy(x => x.TransactionDate))
            {
                // A limit of 0 means unlimited. Because the test is <=, a limit of 3 still admits
                // an item with 3 attempts, allowing a fourth.
                if ((maxRetries == 0) || (transaction.NumberOfAttempts <= maxRetries))
                {
                    //Check if transaction is too old, remove it if older;
                    if (maxLifetime > 0)
                    {
                        // Lifetime is in days; 0 disables this check.
                        if (transaction.TransactionDate < DateTime.Now.AddDays(-maxLifetime))
                        {
                            //Write the error message here, other setting may remove this from the log....
                            logger.Error(string.Format("{0} - Transaction Id: {1} has exceeded MaxLifetime and is not eligible to be attempted again {2}", SERVICE_NAME, transaction.Id, transaction.Offline));
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            //Write changes to db to reflect...
                            transaction.SaveToDb();

                            continue;
                        }
                    }
                    if (!transaction.Offline)
                    {
                        // Online backoff grows by one second per attempt: after 4 attempts the
                        // item is due 4 seconds after LastAttempt.
                        var waitTime = transaction.LastAttempt.AddSeconds(transaction.NumberOfAttempts);
                        if (waitTime < DateTime.Now)
                        {
                            pendingTransactions.Add(transaction);
                        }
                    }
                    else if (transaction.Offline)
                    {
                        // Failed and saved; since its type is neither reload nor purchase, the
                        // checks below add nothing, and the next pass removes it.
                        if (transaction.TransactionType == TransactionType.BALANCE_INQUIRY)
                        {
                            //No such thing as offline balance inquiries, remove it
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            transaction.SaveToDb();
                            logger.Info("Credit Handler Service - Transaction Processor - Removing Offline Balance Inquiry");
                        }
                        // Offline items wait a fixed interval: with the default of 300, five
                        // minutes after LastAttempt.
                        var waitTime = transaction.LastAttempt.AddSeconds(offlineRetryInterval);
                        if (waitTime < DateTime.Now)
                        {
                            if (transaction.TransactionType == TransactionType.RELOAD)
                            {
                                //Reloads are always valid, they are just a overpayment
                                pendingTransactions.Add(transaction);
                            }
                            else if (transaction.TransactionType == TransactionType.AUTH_PURCHASE)
                            {
                                //If it is purchase - we may have balance and need to check offline balance
                                if (!string.IsNullOrEmpty(transaction.GetStoredValueCardNumber()))
                                {
                                    //If there is a reload for the same card in the transaction queue, we need to wait until that reload goes through before we can process this
                                    if (!transactions.Where(x => x.TransactionType == TransactionType.RELOAD && x.GetStoredValueCardNumber() == transaction.GetStoredValueCardNumber() && x.ReloadTransactionId != transaction.Id).ToList().Any())
                                    {
                                        logger.Warn(string.Format("{0} - Transaction Id: {1} - no pending reloads in queue, safe to add", SERVICE_NAME, transaction.Id));

                                        pendingTransactions.Add(transaction);
                                    }
                                }
                                else if (Client.HasOfflineCC())
                                {
                                    logger.Info(string.Format("{0} - Transaction Id: {1} - offline credit card transaction processing is enabled, safe to add", SERVICE_NAME, transaction.Id));
                                    pendingTransactions.Add(transaction);
                                }
                                else
                                {
                                    logger.Info("Credit Handler Service - Transaction Processor - Removing Credit transaction marked as offline");
                                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                    transaction.SaveToDb();
                                    continue;
                                }
                            }
                        }
                    }
                    else
                    {
                        logger.Error(string.Format("{0} - Transaction Id: {1} is not eligible to be attempted again Offline: {2}", SERVICE_NAME, transaction.Id, transaction.Offline));
                        //Offline Transaction - Failed - Write to db...
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        transaction.SaveToDb();
                    }
                }
                else
                {
                    // Marked FAILURE and saved; the processing loop removes it and raises
                    // TransactionFailure on a later pass.
                    logger.Error(string.Format("{0} - Transaction Id: {1} has exceeded max number of retries. (Num# {2} Max# {3})", SERVICE_NAME, transaction.Id, transaction.NumberOfAttempts, maxRetries));
                    //Write the error message here, other setting may remove this from the log....
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    transaction.SaveToDb();
                    continue;
                }
            }
            return pendingTransactions;
        }

        /// <summary>
        /// Decides whether a transaction may be accepted offline and resets InsufficientFunds. With
        /// no magnetic swipe, purchases pass whenever offline sales are on and cash reloads always
        /// pass. A shortfall only sets InsufficientFunds: a 5.00 balance against a 7.50 total
        /// returns true with the flag set. Magnetic swipes need both client support and the offline
        /// card setting, and then allow purchases and card reloads.
        /// </summary>
        public bool CanRunOffline(TransactionDto transaction)
        {
            bool canRun = false;
            transaction.InsufficientFunds = false;
            bool offlineSales = configurationService.GetValue(ConfigurationService.SettingNames.CREDITHANDLER_OFFLINESALES, false);
            bool offlineCCSales = configurationService.GetValue(ConfigurationService.SettingNames.CREDITHANDLER_OFFLINECREDITCARDSALES, false);

            //If we are in offline mode, we need more consideration
            if (!transaction.CardSwipes.Where(x => x.CardType == CardType.MAGNETIC).Any())
            {
                //This is not a credit card payment, it is treated the same as a alliance payment
                if (transaction.TransactionType == TransactionType.AUTH_PURCHASE && offlineSales)
                {
                    //Check to see if we have sufficient balance
                    Balance balance = GetOfflineBalance(transaction.GetStoredValueCardNumber());
                    // Balance is null when the lookup fails or the default balance is negative;
                    // GetOfflineBalance may also create a default row here as a side effect.
                    if (balance == null || (balance.Amount < transaction.GetGrandTotal()))
                    {
                        transaction.InsufficientFunds = true;
                    }
                    canRun = true;
                }
                else if (transaction.TransactionType == TransactionType.RELOAD && transaction.TransactionMethod == TransactionMethod.CASH)
                {
                    canRun = true;
                }
            }
            else if (Client.HasOfflineCC() && offlineCCSales)
            {
                if (transaction.TransactionType == TransactionType.AUTH_PURCHASE)
                {
                    canRun = true;
                }
                else if (transaction.TransactionType == TransactionType.RELOAD && transaction.TransactionMethod == TransactionMethod.CARD)
                {
                    canRun = true;
                }
            }
            return canRun;
        }

        public string GetStoredValueName()
        {
            // Forwards the client's label for stored value; a null Client throws here.
            return Client.StoredValueName;
        }

        /// <summary>
        /// Raises the event and returns the same message, so callers can pass it straight on.
        /// </summary>
        public string OnAuthorizationFailure(string errorMessage)
        {
            AuthorizationFailure?.Invoke(this, errorMessage);
            //hook to support this
            return errorMessage;
        }

        public string OnClientFailure(string errorMessage)
        {
            ClientFailure?.Invoke(this, errorMessage);
            return errorMessage;
        }

        /// <summary>
        /// The parameter hides the field of the same name; the field is left unchanged and only the
        /// given count is reported.
        /// </summary>
        public string OnPendingOfflineTransactions(int pendingProcessingCount)
        {
            var text =  string.Format("There are {0} offline transactions pending" , pendingProcessingCount);
            PendingOfflineTransactions?.Invoke(this, text);
            return text;
        }

        /// <summary>
        /// Only raises the event; no queued transaction or balance is touched.
        /// </summary>
        public void ReverseTransaction(string message)
        {
            TransactionReversed?.Invoke(this, message);
        }
    }
}
