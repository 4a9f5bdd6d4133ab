/*
 * Session activity for building a purchase: AddItem records a product with the barcode and slot
 * number it came from, while scanner and badge input arrive through handler-shaped methods.
 */
using DatabaseService;
using DeviceService.Devices;
using SessionService;
using System;

namespace Discover.Ui.Activities
{
    public interface iShoppingActivity :iSessionActivity
    {
        event EventHandler<CardReadErrorTypes> CardReadError;

        void AddItem(Product product, string scannedBarcode, int slotNum);
        void BarcodeScanner_BarcodeScanned(object sender, string barcode);
        void RfidReader_BadgeScanned(object sender, string badgeNum);
    }
}
