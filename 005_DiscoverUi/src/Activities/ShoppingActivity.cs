/*
 * Keeps the shopping screen's input devices wired only while it has focus: Focus subscribes to the
 * scanner, badge reader and card reader, and to the credit client's swipe event when it has one,
 * and Unfocus removes exactly those handlers. Products reach the cart through AddItem. Cards,
 * badges and payment barcodes are passed to the checkout activity, and only while the cart reports
 * that it can check out.
 */
using System;
using System.Linq;
using CreditHandler;
using DatabaseService;
using DeviceService.Devices;
using NLog;
using SessionService;
using ShoppingCartService;

namespace Discover.Ui.Activities
{
    /// <summary>
    /// Shopping step: scans and slot selections fill the cart; a card, payment barcode or badge
    /// hands a non-empty cart to the checkout activity.
    /// </summary>
    public class ShoppingActivity : iShoppingActivity
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private iSessionService sessionService;
        private DeviceService.iDeviceService deviceService;
        private iCreditHandlerService creditHandler;
        private iShoppingCartService shoppingCartService;
        private iBarcodeScanner barcodeScanner;
        private iRfidReader rfidReader;
        private iCardReader magneticStripeReader;

        public event EventHandler<CardReadErrorTypes> CardReadError;
        public event EventHandler Completed;
        public bool IsCompleted { get; set; }
        public bool IsFocused { get; private set; }
        public bool HasTimer { get { return true; } }

        public ShoppingActivity(iSessionService sessionService, DeviceService.iDeviceService deviceService, iCreditHandlerService creditHandler, iShoppingCartService shoppingCartService)
        {
            this.sessionService = sessionService;
            this.deviceService = deviceService;
            this.creditHandler = creditHandler;
            this.shoppingCartService = shoppingCartService;
            // The activity starts out completed; Focus clears the flag and Complete sets it again.
            IsCompleted = true;
        }

        public void Focus()
        {
            logger.Info("ShoppingActivity Focus - Attaching BCS/MSR/RFID");
            IsFocused = true;
            IsCompleted = false;

            // The devices are fetched on each Focus and kept in fields, so Unfocus detaches from
            // the same instances it attached to.
            barcodeScanner = deviceService.GetDevice<iBarcodeScanner>();
            barcodeScanner.BarcodeScanned += BarcodeScanner_BarcodeScanned;
            rfidReader = deviceService.GetDevice<iRfidReader>();
            rfidReader.BadgeScanned += RfidReader_BadgeScanned;
            magneticStripeReader = deviceService.GetDevice<iCardReader>();
            magneticStripeReader.CardRead += MagneticStripeReader_CardRead;
            magneticStripeReader.CardReadError += MagneticStripeReader_CardReadError;
            // A swipe taken by the credit client goes to the same handler as the card reader, so
            // both paths reach checkout in the same way.
            if (creditHandler.Client is iCreditHandlerSwipe)
            {
                (creditHandler.Client as iCreditHandlerSwipe).CardSwiped += MagneticStripeReader_CardRead;
            }
        }

        /// <summary>
        /// Unfocus must follow Focus, because the device fields it detaches from are set only
        /// there.
        /// </summary>
        public void Unfocus()
        {
            logger.Info("ShoppingActivity Unfocus - Detaching BCS/MSR/RFID");
            IsFocused = false;

            barcodeScanner.BarcodeScanned -= BarcodeScanner_BarcodeScanned;
            rfidReader.BadgeScanned -= RfidReader_BadgeScanned;
            magneticStripeReader.CardRead -= MagneticStripeReader_CardRead;
            magneticStripeReader.CardReadError -= MagneticStripeReader_CardReadError;
            if (creditHandler.Client is iCreditHandlerSwipe)
            {
                (creditHandler.Client as iCreditHandlerSwipe).CardSwiped -= MagneticStripeReader_CardRead;
            }
        }

        public void Complete()
        {
            IsCompleted = true;
        }

        /// <summary>
        /// A temperature-locked product is refused; otherwise one unit goes into the cart.
        /// </summary>
        public void AddItem(Product product, string scannedBarcode, int slotNum)
        {
            // A refused product is still reported as activity, with its code, and nothing is added
            // to the cart.
            if (product.TempLock)
            {
                sessionService.ActivityDetected(this, "ShoppingActivity - ProductTempLocked " + product.Code);
                return;
            }
            sessionService.ActivityDetected(this, "ShoppingActivity - Item Added " + product.Code);
            // Scanned items pass slot 0, as BarcodeScanner_BarcodeScanned does; a slot selection
            // passes its own slot number.
            shoppingCartService.AddItem(product, scannedBarcode, slotNum);
        }

        /// <summary>
        /// The barcode is matched exactly against one entry of a product's comma-separated
        /// Barcodes; a payment barcode goes to checkout when the cart has items.
        /// </summary>
        public void BarcodeScanner_BarcodeScanned(object sender, string barcode)
        {
            Product product;
            using (EfDbContext context = new EfDbContext())
            {
                // The database Contains is a substring test, so it only narrows the candidates.
                // For barcode 123, a product with Barcodes "1234, 555" is returned by the query
                // but is rejected by the split check ("1234","555"). A product with "555, 123"
                // becomes "555,123" once spaces are removed, splits into "555","123", and matches.
                product = context.Products.Where(x => x.Barcodes.Contains(barcode)).ToList()
                    .FirstOrDefault(p => p.Barcodes.Replace(" ", String.Empty).Split(',').Contains(barcode));
            }

            // The order matters: a barcode that matches a product is added to the cart even if it
            // is also a payment barcode.
            if (product != null)
            {
                AddItem(product, barcode, 0);
            }
            else if (shoppingCartService.CanCheckout() && creditHandler.IsBarcodePayment(barcode))
            {
                sessionService.GetActivity<iCheckoutActivity>(true).BarcodeScanner_BarcodeScanned(this, barcode);
            }
            else
            {
                // This branch is reached by an unknown barcode, or by a payment barcode while the
                // cart cannot check out; it is only reported as activity.
                sessionService.ActivityDetected(this, "ShoppingActivity - " + barcode + " Invalid Barcode Scanned");
            }
        }

        public void RfidReader_BadgeScanned(object sender, string badgeNum)
        {
            // A badge scanned while the cart cannot check out is dropped without any message.
            if (shoppingCartService.CanCheckout())
            {
                sessionService.GetActivity<iCheckoutActivity>(true).RfidReader_BadgeScanned(this, badgeNum);
            }
        }

        private void MagneticStripeReader_CardRead(object sender, CardData cardData)
        {
            // The same rule applies to cards: a read that arrives before the cart can check out is
            // dropped.
            if (shoppingCartService.CanCheckout())
            {
                sessionService.GetActivity<iCheckoutActivity>(true).MagneticStripeReader_MagstripeScanned(this, cardData);
            }
        }

        private void MagneticStripeReader_CardReadError(object sender, CardReadErrorTypes e)
        {
            // Read errors are passed on whatever the state of the cart, with this activity as the
            // sender.
            CardReadError?.Invoke(this, e);
        }
    }
}
