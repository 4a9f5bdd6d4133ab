/*
 * Removes a stored-value account's fingerprint records once the credit handler approves an
 * unregister request. The constructor builds one UnregisterFingerprint transaction using the Token
 * method and subscribes to its property changes. SetInfoTransaction must then supply the card's
 * details, after which UnregisterFingerprint copies the token and identity over and submits the
 * transaction. When the handler moves the transaction's Status to success, every fingerprint row
 * for that identity is deleted and the fingerprint service is restarted. An error status, missing
 * data or a non-Token method raises the failure event instead.
 */
using System;
using System.Linq;
using CreditHandler;
using DeviceService.Devices;
using NLog;
using DatabaseService;

namespace SessionService
{
    /// <summary>
    /// Implements the session activity contract; focusing only toggles the flag, since this
    /// activity listens to no scanner.
    /// </summary>
    public class StoredValueUnregisterFingerprintActivity : iStoredValueUnregisterFingerprintActivity
    {
        const string ACTIVITY_NAME = "StoredValueRegisterToken";
        TransactionDto infoTransaction = null;
        TransactionDto transaction;
        DeviceService.iDeviceService deviceService = null;
        CreditHandler.iCreditHandlerService creditHandler = null;
        FingerprintService.iFingerprintService fingerprintService = null;
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();
        public event EventHandler<string> ActivityDetected;
        public event EventHandler<iSessionActivity> AddActivity;
        public event EventHandler<ActivityAlert> ActivityAlert;
        public event EventHandler<TransactionDto> UnregisterFingerprintFailure;
        public event EventHandler<TransactionDto> UnregisterFingerprintSuccess;
        public event EventHandler RegisterFingerprintDuplicateIdentity;
        public bool IsCompleted { get; set; }
        public bool IsFocused { get; set; }
        public bool HasTimer { get { return true; } }
        public event EventHandler Completed;

        public void Complete()
        {
            IsCompleted = true;
        }

        public StoredValueUnregisterFingerprintActivity(DeviceService.iDeviceService deviceService, CreditHandler.iCreditHandlerService creditHandler, FingerprintService.iFingerprintService fingerprintService)
        {
            logger.Info("Launching new StoredValueRegisterToken, registering devices to monitor for activity");
            this.deviceService = deviceService;
            this.creditHandler = creditHandler;
            this.fingerprintService = fingerprintService;

            // Nothing in this class sets the flag to false; it starts true and is set true again
            // after a successful removal.
            IsCompleted = true;
            // The single transaction built here is reused by every UnregisterFingerprint call on
            // this instance, so its Token, TokenIdentity and one subscription carry over between
            // attempts.
            transaction = new TransactionDto();  // New transaction, we are setting information and choices our user made using our own transactionDto
            transaction.TransactionType = TransactionType.UnregisterFingerprint;
            transaction.TransactionMethod = TransactionMethod.Token;

            transaction.PropertyChanged += Transaction_PropertyChanged;  // This is how we'll monitor the credit handler status
        }

        /// <summary>
        /// Reacts only to changes of Status, and any other property change falls through both
        /// checks; the two checks are exclusive, so a single change raises at most one event.
        /// </summary>
        private void Transaction_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Status" && transaction.Status == CreditHandlerTransactionStatus.StatusSuccess)  // we finished transaction process
            {
                // Lookup the identity and remove the fingerprint
                using (var context = new EfDbContext())
                {
                    // ToList loads the matches before removal, so all rows with the identity go in
                    // one SaveChanges; when none are found nothing is removed, yet the success
                    // event still fires.
                    var fingerprints = context.Fingerprints.Where(fp => fp.Identity == transaction.TokenIdentity).ToList();
                    logger.Info($"UnregisterFingerprints - Removing {fingerprints.Count()} fingerprints that match this Identity");
                    context.Fingerprints.RemoveRange(fingerprints);
                    context.SaveChanges();
                }
                // The identifying service reloads its prints, so the change counts from the next scan.
                fingerprintService.Start();

                // sender is the transaction whose Status changed, cast back so listeners receive
                // it.
                UnregisterFingerprintSuccess?.Invoke(this, (TransactionDto)sender);  // Success - We Unregistered the fingerprint
                this.IsCompleted = true;
            }
            if (e.PropertyName == "Status" && transaction.Status == CreditHandlerTransactionStatus.StatusError)
            {
                // Nothing is removed here, and IsCompleted is left as it is.
                UnregisterFingerprintFailure?.Invoke(this, (TransactionDto)sender); // Failure - Unable to Unregister Fingerprint, must reset
            }
        }

        public void Focus()
        {
            this.IsFocused = true;
        }
        public void Unfocus() {
            this.IsFocused = false;
        }
        public void OnActivity(string message)
        {
            ActivityDetected?.Invoke(this, message);
        }

        /// <summary>
        /// Kicks off UnregisterFingerprint Activity process.
        /// </summary>
        public void UnregisterFingerprint()
        {
            OnActivity($"StoredValueRegisterToken - Attempting to start");
            // infoTransaction comes only from SetInfoTransaction, which has to run before this
            // method.
            if (infoTransaction.StoredValueInfo == null)
            {
                logger.Error("StoredValueActivity - ReloadCredit - Missing StoredValueCard Info");
                UnregisterFingerprintFailure?.Invoke(this, null);
            }
            else
            {
                try
                {
                    // Both the token and its identity must be non-empty; for example, a token with
                    // an empty identity takes the else branch and raises failure without
                    // submitting anything.
                    if(!string.IsNullOrEmpty(infoTransaction?.TokenIdentity) && !string.IsNullOrEmpty(infoTransaction?.Token)) // Check for Valid Identity, we passed this off to the page when triggered, we can expect there is one here
                    {
                        logger.Info($"StoredValueRegisterToken - Retrieving fingerprint to Unregister Identity#:{infoTransaction?.TokenIdentity}");
                        transaction.StoredValueInfo = infoTransaction.StoredValueInfo;

                        switch (infoTransaction.TransactionMethod)
                        {
                            case TransactionMethod.Token:
                                transaction.Token = infoTransaction.Token;
                                transaction.TokenIdentity = infoTransaction.TokenIdentity;
                                break;
                            // On a method other than Token the failure event is raised and
                            // nothing is submitted.
                            default:
                                logger.Error($"{ACTIVITY_NAME} - Invalid TransactionMethod {infoTransaction.TransactionMethod}");
                                UnregisterFingerprintFailure?.Invoke(this, null);
                                return;
                        }

                        // The outcome is picked up later through Transaction_PropertyChanged when
                        // the handler changes Status.
                        creditHandler.SubmitTransaction(transaction);  // Submit transaction to the handler


                    }
                    else // no identity, something went wrong
                    {
                        logger.Error($"StoredValueRegisterToken - Error, no fingerprint loaded to unregister");
                        UnregisterFingerprintFailure?.Invoke(this, null);
                    }


                }
                catch (Exception ex)
                {
                    // Any exception from copying or submitting is logged and reported as failure
                    // with a null transaction, just like the validation failures above.
                    logger.Error(ex, $"StoredValueRegisterToken - RegisterFingerprint - An unhandled error has occurred");
                    UnregisterFingerprintFailure?.Invoke(this, null);  // Invoke failure for pages to process alerts
                }
            }
        }

        public void SetInfoTransaction(TransactionDto infoTransaction)
        {
            this.infoTransaction = infoTransaction;
        }
    }
}
