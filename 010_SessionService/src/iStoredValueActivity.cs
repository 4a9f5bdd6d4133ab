/*
 * Stored value card activity contract that holds a transaction, takes card swipes, barcodes and
 * fingerprints, and looks up card information through GetInfo. The result comes back through
 * GetInfoSuccess or GetInfoFailure with the transaction. GetInfo's reload flag defaults to false,
 * and the activity can be set offline.
 */
using CreditHandler;
using DeviceService.Devices;
using System;
namespace SessionService
{
    public interface iStoredValueActivity : iSessionActivity
    {

        TransactionDto Transaction { get; }

        void SetTransaction(TransactionDto transaction);

        event EventHandler<TransactionDto> GetInfoFailure;
        event EventHandler<TransactionDto> GetInfoSuccess;

        void MagneticStripeReader_MagstripeScanned(object sender, CardData cardData);
        void BarcodeScanner_BarcodeScanned(object sender, string barcode);
        void FingerPrintScanner_FingerPrintScanned(object sender, FingerprintData fingerprintData);

        void GetInfo(bool reload = false);

        void SetOffline();
    }
}
