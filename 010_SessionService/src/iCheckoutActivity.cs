/*
 * Checkout activity contract that takes card swipes, barcodes and fingerprints as input, reports
 * its outcome through CheckoutSuccess or CheckoutFailed with the transaction, and can be marked
 * offline or timed out.
 */
using CreditHandler;
using DeviceService.Devices;
using System;

namespace SessionService
{
    public interface iCheckoutActivity : iSessionActivity
    {
        event EventHandler<TransactionDto> CheckoutFailed;
        event EventHandler<TransactionDto> CheckoutSuccess;

        TransactionDto Transaction { get; }

        void Checkout();
        /// <summary>
        /// These input handlers match the device event signatures, so they can be attached directly
        /// to scanner events.
        /// </summary>
        void MagneticStripeReader_MagstripeScanned(object sender, CardData cardData);
        void BarcodeScanner_BarcodeScanned(object sender, string barcode);
        void FingerPrintScanner_FingerPrintScanned(object sender, FingerprintData fingerprintData);

        void SetOffline();
        void SetTransactionTimedOut();
    }
}
