/*
 * While focused, forwards each barcode scan as a BarcodeScanned event without redeeming anything;
 * redemption starts only when Redeem is called with a code. Each Redeem builds a new
 * REDEEM_PROMO_CODE transaction from the stored-value details given to SetInfoTransaction. It then
 * attaches a status listener and submits the transaction to the credit handler. The listener turns
 * the first SUCCESS or FAILURE status into RedeemPromoSuccess or RedeemPromoFailure and then
 * detaches.
 */
using System;
using CreditHandler;
using DeviceService.Devices;
using NLog;
using SessionService;

namespace Discover.Ui.Activities
{
    /// <summary>
    /// Redeems a promo code, typed or scanned, on the card looked up earlier.
    /// </summary>
    public class StoredValueRedeemPromoActivity : iStoredValueRedeemPromoActivity
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private iSessionService sessionService;
        private DeviceService.iDeviceService deviceService;
        private iCreditHandlerService creditHandler;
        /// <summary>
        /// Fetched on each Focus and kept so that Unfocus detaches from the same scanner.
        /// </summary>
        private iBarcodeScanner barcodeScanner;
        private TransactionDto infoTransaction;

        public event EventHandler Completed;
        public event EventHandler<string> BarcodeScanned;
        public event EventHandler<TransactionDto> RedeemPromoSuccess;
        public event EventHandler<TransactionDto> RedeemPromoFailure;
        public bool IsCompleted { get; set; }
        public bool IsFocused { get; private set; }
        public bool HasTimer { get { return true; } }

        public StoredValueRedeemPromoActivity(iSessionService sessionService, DeviceService.iDeviceService deviceService, iCreditHandlerService creditHandler)
        {
            this.sessionService = sessionService;
            this.deviceService = deviceService;
            this.creditHandler = creditHandler;
            // Starts marked completed, and nothing in this class sets it back to false.
            IsCompleted = true;
        }

        public void Focus()
        {
            logger.Info("StoredValueRedeemPromoActivity Focus - Attaching BCS");
            IsFocused = true;
            barcodeScanner = deviceService.GetDevice<iBarcodeScanner>();
            barcodeScanner.BarcodeScanned += BarcodeScanner_BarcodeScanned;
        }

        public void Unfocus()
        {
            // Does nothing when not focused, so a repeated Unfocus is harmless.
            if (!IsFocused) return;
            logger.Info("StoredValueRedeemPromoActivity Unfocus - Detaching BCS");
            IsFocused = false;
            barcodeScanner.BarcodeScanned -= BarcodeScanner_BarcodeScanned;
        }

        public void SetInfoTransaction(TransactionDto infoTransaction)
        {
            this.infoTransaction = infoTransaction;
        }

        private void BarcodeScanner_BarcodeScanned(object sender, string barcode)
        {
            sessionService.ActivityDetected(this, "StoredValueRedeemPromoActivity - BarcodeScanned");
            // The scanned text is passed on unchanged; whether it becomes a redemption is up to
            // the subscriber.
            BarcodeScanned?.Invoke(this, barcode);
        }

        public void Redeem(string promoCode)
        {
            sessionService.ActivityDetected(this, "StoredValueRedeemPromoActivity - Redeem");
            // Each call makes its own transaction with its own listener, so two pending
            // redemptions each report once; the code is sent exactly as given, with no check here.
            var transaction = new TransactionDto { TransactionType = TransactionType.REDEEM_PROMO_CODE, PromoCode = promoCode };
            transaction.CopyStoredValue(infoTransaction);
            // Attached before submitting, so a status set while SubmitTransaction runs is still
            // seen.
            transaction.PropertyChanged += Transaction_PropertyChanged;
            creditHandler.SubmitTransaction(transaction);
        }

        private void Transaction_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var redeem = (TransactionDto)sender;
            if (e.PropertyName != "Status" || (redeem.Status != CreditHandlerTransactionStatus.SUCCESS && redeem.Status != CreditHandlerTransactionStatus.FAILURE))
            {
                return;
            }
            // Detached before raising, so a later status change on the same transaction raises
            // nothing more.
            redeem.PropertyChanged -= Transaction_PropertyChanged;
            if (redeem.Status == CreditHandlerTransactionStatus.SUCCESS)
            {
                RedeemPromoSuccess?.Invoke(this, redeem);
            }
            else
            {
                RedeemPromoFailure?.Invoke(this, redeem);
            }
        }

        public void Complete()
        {
            IsCompleted = true;
        }
    }
}
