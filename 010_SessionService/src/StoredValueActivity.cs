/*
 * Lets a customer look up a stored-value account by swiping a card, scanning a barcode or
 * presenting a fingerprint, then submits a GetInfo transaction to the credit handler. Focus
 * attaches the three device handlers and Unfocus detaches them. Each scan handler builds a fresh
 * TransactionDto, installs it through SetTransaction and calls GetInfo. The current Transaction is
 * the shared state: SetTransaction keeps at most one PropertyChanged subscription on it, and
 * Transaction_PropertyChanged raises GetInfoSuccess or GetInfoFailure once when its Status reaches
 * an offline-balance outcome. SetOffline fills the balance from the credit handler's offline data,
 * and Complete releases the transaction.
 */
using CreditHandler;
using CreditHandler.Helpers;
using DeviceService;
using DeviceService.Devices;
using FingerprintService;
using DatabaseService;
using Discover.Ui.Activities;
using NLog;
using System;

namespace SessionService
{
    public class StoredValueActivity : iStoredValueActivity
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public event EventHandler Completed;
        public event EventHandler<string> InvalidBarcode;

        public event EventHandler<TransactionDto> GetInfoSuccess;
        public event EventHandler<TransactionDto> GetInfoFailure;

        private iSessionService sessionService;
        private iDeviceService deviceService;
        private iCreditHandlerService creditHandler;
        private iFingerprintService fingerprintService;

        private iFingerprintScanner fingerPrintScanner;
        private iMagneticStripeReader magneticStripeReader;
        private iBarcodeScanner barcodeScanner;

        /// <summary>
        /// The transaction currently being looked up; it is replaced on every accepted scan and set
        /// to null by Complete.
        /// </summary>
        public TransactionDto Transaction { get; private set; }
        public bool IsFocused { get; set; }
        public bool IsCompleted { get; set; }
        public bool HasTimer { get { return true; } }

        public StoredValueActivity(iSessionService sessionService, iDeviceService deviceService, 
            iCreditHandlerService creditHandler, iFingerprintService fingerprintService)
        {
            this.sessionService = sessionService;
            this.deviceService = deviceService;
            this.creditHandler = creditHandler;
            this.fingerprintService = fingerprintService;
            // A new activity starts in the completed state, before any transaction has been set.
            IsCompleted = true;
        }

        public void Focus()
        {
            IsFocused = true;
            logger.Info("StoredValueActivity - Attaching BCS/MSR/FP");
            // The device references are kept in fields so that Unfocus can remove these same
            // handlers later.
            barcodeScanner = deviceService?.GetDevice<iBarcodeScanner>();
            barcodeScanner.BarcodeScanned += BarcodeScanner_BarcodeScanned;

            magneticStripeReader = deviceService?.GetDevice<iMagneticStripeReader>();
            magneticStripeReader.MagstripeScanned += MagneticStripeReader_MagstripeScanned;

            fingerPrintScanner = deviceService?.GetDevice<iFingerprintScanner>();
            fingerPrintScanner.FingerprintScanned += FingerPrintScanner_FingerPrintScanned;
        }

        /// <summary>
        /// Unfocus relies on the device fields set by Focus, so it must run after Focus has
        /// attached the handlers.
        /// </summary>
        public void Unfocus()
        {
            IsFocused = false;
            logger.Info("StoredValueActivity Unfocus - Detaching BCS/MSR/FP from Stored Value Activity");

            barcodeScanner.BarcodeScanned -= BarcodeScanner_BarcodeScanned;         
            magneticStripeReader.MagstripeScanned -= MagneticStripeReader_MagstripeScanned;
            fingerPrintScanner.FingerprintScanned -= FingerPrintScanner_FingerPrintScanned;
        }

        public void SetOffline()
        {
            Transaction.Offline = true;
            // The status handler is detached before Status changes below, so the offline outcome
            // set here does not raise GetInfoSuccess or GetInfoFailure.
            Transaction.PropertyChanged -= Transaction_PropertyChanged;
            sessionService.ActivityAlert("TransactionWentOffline", string.Format("TransactionID: {0} Method:{1} AccountInfo",
                Transaction.Id, Transaction.TransactionMethod.ToString()));
            // The card number comes from the transaction's stored-value data; a null result means
            // no offline balance was available.
            var balance = creditHandler.GetOfflineBalance(Transaction.GetStoredValueCardNumber());
            // Old account info is cleared first, so a failed offline lookup leaves StoredValueInfo
            // null instead of showing stale data.
            Transaction.StoredValueInfo = null;
            if (balance != null)
            {
                Transaction.StoredValueInfo = balance.ToAccountInfo();
                Transaction.TransactionResult += "Offline Balance retreival succeeded";
                Transaction.Status = CreditHandlerTransactionStatus.OfflineBalanceSucceeded;
            }
            else
            {
                Transaction.TransactionResult += "Offline Balances Disabled/Failed";
                Transaction.Status = CreditHandlerTransactionStatus.OfflineBalanceFailed;
            }
            // The result is saved in both branches, so success and failure are both persisted.
            Transaction.SaveToDb();
        }

        public void GetInfo(bool reload = false)
        {
            sessionService.ActivityDetected(this, "StoredValueActivity - GetInfo");

            // With no transaction, for example after Complete, nothing is submitted and only an
            // error is logged.
            if (Transaction != null)
            {
                Transaction.Offline = false;
                // A reload submits a new GetInfo transaction carrying the same stored-value data,
                // not the old one again, so the old transaction stops raising events.
                if (reload)
                {
                    var newTransaction = new TransactionDto() { TransactionType = TransactionType.GetInfo };
                    newTransaction.CopyStoredValue(Transaction);
                    SetTransaction(newTransaction);
                }

                creditHandler.SubmitTransaction(Transaction);
                return;
            }
            logger.Error("StoredValueActivity GetInfo - no existing transaction exists");
        }

        public void MagneticStripeReader_MagstripeScanned(object sender, CardData cardData)
        {
            sessionService.ActivityDetected(this, "StoredValueActivity MagStripeScanned");
            try
            {
                // CardType is read only after this call, so the card type check below depends on
                // it.
                creditHandler.GetCardDataType(cardData);

                // Cards that are not stored-value cards are ignored and leave the current
                // transaction unchanged.
                if (cardData.CardType != CardType.StoredValueCard)
                {
                    logger.Warn("StoredValueActivity MagStripeScanned - Invalid CardType " + cardData.CardType.ToString());
                    return;
                }

                SetTransaction(new TransactionDto
                {
                    TransactionType = TransactionType.GetInfo,
                    TransactionMethod = TransactionMethod.Manual,
                    CardSwipes = new System.Collections.Generic.List<CardData> { cardData }
                });

                // GetInfo is called without reload, so the transaction just installed is the one
                // that is submitted.
                GetInfo();
            }
            catch (Exception e)
            {
                logger.Error(e, "StoredValueActivity MagStripeScanned - An unhandled exception has occurred");
            }
        }

        public void FingerPrintScanner_FingerPrintScanned(object sender, FingerprintData fingerprintData)
        {
            try
            {
                sessionService.ActivityDetected(this, "StoredValueActivity FingerprintScanned");
                logger.Info("StoredValueActivity FingerprintScanned - Fingerprint scanned successfully, performing lookup");
                Fingerprint fingerprint = fingerprintService.IdentifyFingerprint(fingerprintData.Fmd);

                // A null result means the fingerprint matched no enrolled identity, so no
                // transaction is created.
                if (fingerprint != null)
                {
                    logger.Info("StoredValueActivity FingerprintScanned - Successful scan & lookup - proceeding to checkout");
                    // The fingerprint's token and identity identify the account in place of card data.
                    SetTransaction(new TransactionDto { TransactionType = TransactionType.GetInfo, TransactionMethod = TransactionMethod.Biometrics, Token = fingerprint.TokenData, TokenIdentity = fingerprint.Identity });

                    GetInfo();
                }
                else
                {
                    sessionService.ActivityDetected(this, "StoredValueActivity - Fingerprint Lookup Failed");
                    logger.Warn("StoredValueActivity FingerprintScanned - FingerprintScanned - Successful scan, lookup, match failed");
                    return;
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "StoredValueActivity FingerprintScanned - An unhandled exception has occurred");
            }
        }
            
        public void BarcodeScanner_BarcodeScanned(object sender, string barcode)
        {
            try
            {
                sessionService.ActivityDetected(this, "StoredValueActivity - BarcodeScanned");

                // Barcodes that the credit handler does not recognise as payment barcodes are
                // logged and ignored.
                if (!creditHandler.IsBarcodePayment(barcode))
                {
                    logger.Warn("StoredValueActivity BarcodeScanned  - Invalid (non-stored value) barcode Scanned " + barcode);
                    return;
                }
                logger.Info("StoredValueActivity BarcodeScanned - Account Barcode detected");

                SetTransaction(new TransactionDto { TransactionType = TransactionType.GetInfo, TransactionMethod = TransactionMethod.Barcode, Barcode = barcode });
                GetInfo();               
            }
            catch (Exception e)
            {
                logger.Error(e, "StoredValueActivity BarcodeScanned - An unhandled exception has occurred");
            }
        }

        private void Transaction_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        { 
            // Changes to any property other than Status are ignored.
            if (e.PropertyName != "Status")
            {
                return;
            }

            if (Transaction.Status == CreditHandlerTransactionStatus.OfflineBalanceSucceeded)
            {
                logger.Info("StoredValueActivity Transaction - GetInfo transaction succeeded");
                // The handler detaches itself, so each transaction raises at most one success or
                // failure event.
                Transaction.PropertyChanged -= Transaction_PropertyChanged;
                // The event passes the sender, the transaction that changed, to subscribers.
                GetInfoSuccess?.Invoke(this, (TransactionDto)sender);
                return;
            }

            if (Transaction.Status == CreditHandlerTransactionStatus.OfflineBalanceFailed)
            {
                logger.Info("StoredValueActivity Transaction - GetInfo transaction failed");
                Transaction.PropertyChanged -= Transaction_PropertyChanged;
                GetInfoFailure?.Invoke(this, (TransactionDto)sender);
                return;
            }
        }

        /// <summary>
        /// Installs a transaction as the current one and moves the Status subscription onto it.
        /// </summary>
        public void SetTransaction(TransactionDto transaction)
        {
            if (Transaction != null)
            {
                // Detaching from the old transaction stops its later status changes from raising
                // events. If the same transaction is passed again, the -= and += below still leave
                // a single subscription.
                Transaction.PropertyChanged -= Transaction_PropertyChanged;
            }
            Transaction = transaction;
            Transaction.PropertyChanged += Transaction_PropertyChanged;
        }

        public void Complete()
        {
            // Completing detaches the status handler and clears the transaction, so a later
            // GetInfo logs an error until a new scan sets a transaction.
            IsCompleted = true;
            if (Transaction != null)
            {
                Transaction.PropertyChanged -= Transaction_PropertyChanged;
            }
            Transaction = null;
        }
    }
}
