/*
 * Waits for the first customer input while the kiosk is idle and hands it to the activity that
 * should own it. Stored-value card swipes, payment barcodes and fingerprints go to the
 * stored-value activity, other barcodes start a shopping activity, and the input is replayed into
 * that activity's handler. Focus empties the shopping cart before attaching the barcode scanner,
 * card reader, fingerprint scanner and, for one client type, the stored-value swipe event. Each
 * handler raises Completed after forwarding, and card swipes raise it whether or not the card was
 * stored value.
 */
namespace SessionService
{
    using CreditHandler;
    using DeviceService;
    using DeviceService.Devices;
    using NLog;
    using ShoppingCartService;
    using System;

    public class IdleActivity : iIdleActivity
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private iSessionService sessionService;
        private iDeviceService deviceService;
        private iCreditHandlerService creditHandler;
        private iShoppingCartService shoppingCartService;

        private iBarcodeScanner barcodeScanner;
        private iMagneticStripeReader magneticStripeReader;
        private iFingerprintScanner fingerprintScanner;

        public event EventHandler Completed;

        public bool IsCompleted { get; set; }

        public bool IsFocused { get; private set; }

        public bool HasTimer { get { return false; } }

        public IdleActivity(iSessionService sessionService, iDeviceService deviceService, iCreditHandlerService creditHandler, iShoppingCartService shoppingCartService)
        {
            this.sessionService = sessionService;
            this.deviceService = deviceService;
            this.creditHandler = creditHandler;
            this.shoppingCartService = shoppingCartService;

            IsCompleted = true;
        }

        public void Focus()
        {
            logger.Info("IdleActivity - Attaching BCS/MSR to Idle Activity");
            IsFocused = true;
            IsCompleted = false;
            // The cart is cleared before any device is attached, so input received while idle
            // always starts from no items.
            shoppingCartService.EmptyCart();

            barcodeScanner = deviceService.GetDevice<iBarcodeScanner>();
            barcodeScanner.BarcodeScanned += BarcodeScanner_BarcodeScanned;

            magneticStripeReader = (iMagneticStripeReader)deviceService.GetDevice<iMagneticStripeReader>();
            magneticStripeReader.MagstripeScanned += MagneticStripeReader_MagstripeScanned;

            fingerprintScanner = (iFingerprintScanner)deviceService.GetDevice<iFingerprintScanner>();
            fingerprintScanner.FingerprintScanned += FingerprintScanner_FingerprintScanned;

            if (this.creditHandler.Client is CastlesPay)
            {
                ((CastlesPay)this.creditHandler.Client).StoredValueCardSwiped += CheckoutActivity_StoredValueCardSwiped;
            }
        }

        public void Unfocus()
        {
            logger.Info("Detatching BCS/MSR from Idle Activity");
            IsFocused = false;
            // Unlike the checkout activity, Unfocus here also marks the activity completed.
            IsCompleted = true;
            barcodeScanner.BarcodeScanned -= BarcodeScanner_BarcodeScanned;
            magneticStripeReader.MagstripeScanned -= MagneticStripeReader_MagstripeScanned;
            fingerprintScanner.FingerprintScanned -= FingerprintScanner_FingerprintScanned;
            
            if (this.creditHandler.Client is CastlesPay)
            {
                ((CastlesPay)this.creditHandler.Client).StoredValueCardSwiped -= CheckoutActivity_StoredValueCardSwiped;
            }
        }

        /// <summary>
        /// Builds a stored-value CardData from the number so swipes from the client event take the
        /// same path as reader swipes.
        /// </summary>
        private void CheckoutActivity_StoredValueCardSwiped(object sender, string storedValueCardNumber)
        {
            this.MagneticStripeReader_MagstripeScanned(sender, new CardData { CardType = CardType.StoredValue, Track2 = storedValueCardNumber, Track2Masked = storedValueCardNumber });
        }

        /// <summary>
        /// The credit handler is given the CardData before the type check. Only stored-value cards
        /// are forwarded, to the activity returned by GetActivity(true), with this activity as
        /// sender; other cards are dropped.
        /// </summary>
        private void MagneticStripeReader_MagstripeScanned(object sender, CardData e)
        {
            this.creditHandler.GetCardDataType(e);
            if (e.CardType == CardType.StoredValue)
            {
                logger.Info("IdleActivity - MSR Swipe read - Stored Value card swipe");
                sessionService.GetActivity<iStoredValueActivity>(true).MagneticStripeReader_MagstripeScanned(this, e);
            }

            Completed?.Invoke(this, EventArgs.Empty);
            // do nothing for standard credit card
        }

        /// <summary>
        /// The payment check comes first; any barcode the credit handler does not recognise as
        /// payment becomes the first scan of a shopping activity, which is passed as its own
        /// sender.
        /// </summary>
        private void BarcodeScanner_BarcodeScanned(object sender, string barcode)
        {
            if (creditHandler.IsBarcodePayment(barcode))
            {
                logger.Info("IdleActivity - Payment Barcode Scan - move to StoredValue");
                sessionService.GetActivity<iStoredValueActivity>(true).BarcodeScanner_BarcodeScanned(this, barcode);
            }
            else
            {
                logger.Info("IdleActivity - Barcode Scan - starting new ShoppingActivity");
                iShoppingActivity shopping = sessionService.GetActivity<iShoppingActivity>(true);
                shopping.BarcodeScanner_BarcodeScanned(shopping, barcode);
            }
            Completed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Every fingerprint is forwarded without a local match; identification is left to the
        /// stored-value activity's handler.
        /// </summary>
        private void FingerprintScanner_FingerprintScanned(object sender, FingerprintData fingerprintData)
        {
            logger.Info("IdleActivity FingerprintScanned - Fingerprint Scan Detected");
            sessionService.GetActivity<iStoredValueActivity>(true).FingerPrintScanner_FingerPrintScanned(this, fingerprintData);
            Completed?.Invoke(this, EventArgs.Empty);
        }

        public void Complete()
        {
            IsCompleted = true;
        }
    }
}
