using CreditHandler;
using DeviceService.Devices;
using SessionService;
using System;

namespace Discover.Ui.Activities
{
    /// <summary>
    /// Stored-value card lookup; GetInfoSuccess or GetInfoFailure carries the transaction after
    /// GetInfo.
    /// </summary>
    public interface iStoredValueActivity : iSessionActivity
    {
        event EventHandler<TransactionDto> GetInfoFailure;
        event EventHandler<TransactionDto> GetInfoSuccess;

        TransactionDto Transaction { get; }
        /// <summary>
        /// Lets the caller supply the transaction instead of starting from a fresh lookup.
        /// </summary>
        void SetTransaction(TransactionDto transaction);

        void MagneticStripeReader_MagstripeScanned(object sender, CardData cardData);
        void BarcodeScanner_BarcodeScanned(object sender, string barcode);
        void FingerPrintScanner_FingerPrintScanned(object sender, FingerprintData fingerprintData);

        /// <summary>
        /// The goHome flag (a reload in the implementation) defaults to false, so plain calls do an
        /// ordinary lookup.
        /// </summary>
        void GetInfo(bool goHome = false);
        void SetOffline();
    }
}
