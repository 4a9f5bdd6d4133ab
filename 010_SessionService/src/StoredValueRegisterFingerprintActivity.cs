using System;
using System.Linq;
using NLog;
using DatabaseService;
using CreditHandler;
using DeviceService.Devices;

namespace SessionService
{
    /// <summary>
    /// Links a fingerprint to a stored-value card: it rejects an identity that already has a print,
    /// captures a scan, submits the card to the credit handler, and on success saves the print with
    /// the returned token.
    /// </summary>
    public class StoredValueRegisterFingerprintActivity : iStoredValueRegisterFingerprintActivity
    {
        const string ACTIVITY_NAME = "StoredValueRegisterToken";
        TransactionDto infoTransaction = null;
        TransactionDto transaction;
        DeviceService.iDeviceService deviceService = null;
        CreditHandler.iCreditHandlerService creditHandler = null;
        FingerprintService.iFingerprintService fingerprintService = null;
        iFingerprintScanner fingerprintScanner = null;
        Fingerprint fingerprint = null;
        string identity = null;
        string fmdData = null;
        bool transactionSubmitted = false;
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();
        public event EventHandler<string> ActivityDetected;
        public event EventHandler<iSessionActivity> AddActivity;
        public event EventHandler<ActivityAlert> ActivityAlert;
        public event EventHandler<TransactionDto> RegisterFingerprintFailure;
        public event EventHandler<TransactionDto> RegisterFingerprintSuccess;
        public event EventHandler RegisterFingerprintDuplicateIdentity;
        public bool IsCompleted { get; set; }
        public bool IsFocused { get; set; }
        public bool HasTimer { get { return true; } }
        public event EventHandler Completed;

        public void Complete()
        {
            IsCompleted = true;
        }

        public StoredValueRegisterFingerprintActivity(DeviceService.iDeviceService deviceService, CreditHandler.iCreditHandlerService creditHandler, FingerprintService.iFingerprintService fingerprintService)
        {
            logger.Info("Launching new StoredValueRegisterToken, registering devices to monitor for activity");
            this.deviceService = deviceService;
            this.creditHandler = creditHandler;
            this.fingerprintService = fingerprintService;

            IsCompleted = true;
            // The scanner may be null when no device service is given; Focus and Unfocus check for
            // that, but RegisterFingerprint calls it without checking.
            fingerprintScanner = deviceService?.GetDevice<iFingerprintScanner>();
        }

        private void Transaction_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The fingerprint == null condition holds only when the earlier lookup found no
            // existing print for this identity, so no duplicate row is added.
            if (e.PropertyName == "Status" && transaction.Status == CreditHandlerTransactionStatus.StatusSuccess && fingerprint == null) 
            {
                // Add the fingerprint
                using(var context = new EfDbContext())
                {
                    // Identity and FmdData were saved earlier from RegisterFingerprint and the
                    // scan; the token comes from the handler's result on the transaction.
                    var fp = new Fingerprint() { Identity = this.identity, FmdData = this.fmdData, TokenData = transaction.Token };
                    context.Fingerprints.Add(fp);
                    context.SaveChanges();
                }
                // The identifying service reloads its prints, so the change counts from the next scan.
                fingerprintService.Start();

                RegisterFingerprintSuccess?.Invoke(this, (TransactionDto)sender);  // Success - We Registered the fingerprint
                this.IsCompleted = true;
            }
            if (e.PropertyName == "Status" && transaction.Status == CreditHandlerTransactionStatus.StatusError) 
            {
                transactionSubmitted = false;
                RegisterFingerprintFailure?.Invoke(this, (TransactionDto)sender); // Failure - Unable to Register Fingerprint, must reset
            }
        }

        public void Focus()
        {
            if(fingerprintScanner != null)
            {
                // The scan handler is attached only while the activity has focus, so Unfocus must
                // detach it to stop later scans from submitting again.
                fingerprintScanner.FingerprintScanned += FingerPrintScanner_FingerPrintScanned; // Listening for scans
            }
            this.IsFocused = true;
        }

        private void FingerPrintScanner_FingerPrintScanned(object sender, FingerprintScannerEventArgs e)
        {
            // A scan is accepted only after RegisterFingerprint has stored an identity; each
            // registration's transaction is submitted once unless that submission ended in error.
            if (e.IsValidScan & !string.IsNullOrEmpty(identity))  // We scanned and have an identity, now get it to Credit Handler
            {
                if (transactionSubmitted)
                {
                    logger.Info($"StoredValueRegisterToken - FingerprintScanned - Registration already submitted, scan ignored");
                    return;
                }
                transactionSubmitted = true;
                this.fmdData = e.FmdData; // We store only fmdData
                
                logger.Info($"StoredValueRegisterToken - FingerprintScanned - FmdData received and stored, processing Credit Handler Registration");
                creditHandler.SubmitTransaction(transaction);
            }
            else
            { 
                logger.Error($"StoredValueRegisterToken - FingerprintScanned - Error Missing Identity at Registration"); 
            }
        }

        public void Unfocus()
        {
            this.IsFocused = false;
            if(fingerprintScanner != null)
            {
                fingerprintScanner.FingerprintScanned -= FingerPrintScanner_FingerPrintScanned; // Stop Listening for scans
            }
        }

        public void OnActivity(string message)
        {
            ActivityDetected?.Invoke(this, message);
        }

        /// <summary>
        /// Kicks off RegisterFingerprint Activity process.
        /// </summary>
        /// <param name="identity"></param>
        public void RegisterFingerprint(string identity, string billingPostalCode = "")
        {
            OnActivity($"StoredValueRegisterToken - Attempting to start");
            if (infoTransaction.StoredValueInfo == null)
            {
                logger.Error("StoredValueActivity - ReloadCredit - Missing StoredValueCard Info");
                RegisterFingerprintFailure?.Invoke(this, null);
            }
            else
            {
                if (!string.IsNullOrEmpty(identity))
                {
                    try
                    {

                        // The lookup is done before the scan and its result is kept in the field,
                        // which the success handler later checks.
                        using (var context = new EfDbContext()) // Check and see if we already have a record for this identity
                            fingerprint = context.Fingerprints.Where(fp => fp.Identity == identity).FirstOrDefault();

                        if (fingerprint == null) // No existing record, start system
                        {
                            logger.Info("StoredValueRegisterToken - Attempting to attach fingerprint to IdentityID# " + identity);
                            this.identity = identity; // Store identity for usage later
                            transactionSubmitted = false;
                            // Each registration is a transaction of its own, so it gets a row of its own.
                            transaction = new TransactionDto();  // New transaction, we are setting information and choices our user made using our own transactionDto
                            transaction.TransactionType = TransactionType.RegisterFingerprint;
                            transaction.PropertyChanged += Transaction_PropertyChanged;  // This is how we'll monitor the credit handler status
                            transaction.StoredValueInfo = infoTransaction.StoredValueInfo; // This sets the value we track for the StoredValue
                            // Accounts whose client gives no attributes get them here.
                            transaction.StoredValueInfo.Attributes = transaction.StoredValueInfo.Attributes ?? new System.Collections.Generic.Dictionary<string, string>();
                            // This writes into the StoredValueInfo shared with infoTransaction, so
                            // the caller's object also gets the postal code.
                            transaction.StoredValueInfo.Attributes["billingPostalCode"] = billingPostalCode; // Set billing Postal code

                            // Only swipe and Code 128 barcode copy card data; for any other method
                            // the transaction is submitted without a card source set.
                            switch (infoTransaction.TransactionMethod)
                            {
                                case TransactionMethod.Swipe:
                                    // Only swipes of the stored-value card type are passed on, so
                                    // other cards swiped in the session are dropped.
                                    transaction.CardSwipes = infoTransaction.CardSwipes.Where(x => x.CardType == CardType.StoredValue).ToList();
                                    transaction.TransactionMethod = TransactionMethod.Swipe;
                                    break;
                                case TransactionMethod.Barcode128:
                                    transaction.Barcode = infoTransaction.Barcode;
                                    transaction.TransactionMethod = TransactionMethod.Barcode128;
                                    break;
                            }
                            // Capture is only started here; submitting the transaction waits for
                            // the FingerprintScanned event.
                            fingerprintScanner.CaptureFingerprint();

                        }
                        else // Fingerprint with identity already exists
                        {
                            logger.Error($"StoredValueRegisterToken - Error, {identity} is already registered.");
                            RegisterFingerprintDuplicateIdentity?.Invoke(this, EventArgs.Empty);
                        }

                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, $"StoredValueRegisterToken - RegisterFingerprint - An unhandled error has occurred");
                        RegisterFingerprintFailure?.Invoke(this, null);  // Invoke failure for pages to process alerts
                    }
                }
                else
                {
                    logger.Error($"StoredValueRegisterToken - RegisterFingerprint - Missing Identity");
                    // A missing identity only logs an error and raises no event, so screens get no
                    // failure signal.
                    return;
                }
            }
        }

        public void SetInfoTransaction(TransactionDto infoTransaction)
        {
            this.infoTransaction = infoTransaction;
        }
    }
}
