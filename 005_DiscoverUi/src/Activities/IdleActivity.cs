/*
 * Handles input on the idle screen and hands the first customer action to the activity that should
 * serve it. Non-payment barcodes start shopping, payment barcodes and stored-value swipes go to
 * the stored-value activity, and fingerprints always do. Each handler then raises Completed,
 * whether or not anything was forwarded. Focus empties the shopping cart first, so each customer
 * starts from an empty cart.
 */
using System;
using System.Linq;
using DeviceService.Devices;
using SessionService;
using DatabaseService;
using NLog;
using Newtonsoft.Json;
using CreditHandler;

namespace Discover.Ui.Activities
{
    public class IdleActivity : iIdleActivity
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private iSessionService sessionService;
        private DeviceService.iDeviceService deviceService;
        private iCreditHandlerService creditHandler;
        private iBarcodeScanner barcodeScanner;
        private iCardReader magneticStripeReader;
        private iFingerprintScanner fingerprintScanner;
        private ShoppingCartService.iShoppingCartService shoppingCartService;

        public event EventHandler Completed;
        public bool IsCompleted { get; set; }
        public bool IsFocused { get; private set; }
        public bool HasTimer { get { return false; } }

        public IdleActivity(iSessionService sessionService, DeviceService.iDeviceService deviceService, iCreditHandlerService creditHandler, ShoppingCartService.iShoppingCartService shoppingCartService)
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

            shoppingCartService.EmptyCart();

            barcodeScanner = deviceService.GetDevice<iBarcodeScanner>();
            barcodeScanner.BarcodeScanned += BarcodeScanner_BarcodeScanned;

            magneticStripeReader = deviceService.GetDevice<iCardReader>();
            magneticStripeReader.CardRead += MagneticStripeReader_MagstripeScanned;

            fingerprintScanner = deviceService.GetDevice<iFingerprintScanner>();
            fingerprintScanner.FingerprintScanned += FingerprintScanner_FingerprintScanned;

            // Swipe-capable credit clients report swipes apart from the card reader, so both
            // sources feed the same handler.
            if (creditHandler.Client is iCreditHandlerSwipe)
            {
                (creditHandler.Client as iCreditHandlerSwipe).CardSwiped += MagneticStripeReader_MagstripeScanned;
            }
        }

        public void Unfocus()
        {
            logger.Info("Detatching BCS/MSR from Idle Activity");
            IsFocused = false;
            IsCompleted = true;

            barcodeScanner.BarcodeScanned -= BarcodeScanner_BarcodeScanned;

            magneticStripeReader.CardRead -= MagneticStripeReader_MagstripeScanned;
            fingerprintScanner.FingerprintScanned -= FingerprintScanner_FingerprintScanned;

            if (creditHandler.Client is iCreditHandlerSwipe)
            {
                (creditHandler.Client as iCreditHandlerSwipe).CardSwiped -= MagneticStripeReader_MagstripeScanned;
            }
        }

        /// <summary>
        /// A payment barcode is forwarded only when the credit client supports account management;
        /// otherwise it is dropped, but Completed still fires.
        /// </summary>
        private void BarcodeScanner_BarcodeScanned(object sender, string barcode)
        {
            if (creditHandler.IsBarcodePayment(barcode))
            {
                if (creditHandler.Client.HasAccountManagement())
                {
                    logger.Info("IdleActivity - Payment Barcode Scan - move to StoredValue");
                    //move to storedvalue
                    sessionService.GetActivity<iStoredValueActivity>(true).BarcodeScanner_BarcodeScanned(this, barcode);
                }
            }
            else
            {
                logger.Info("IdleActivity - Barcode Scan - starting new ShoppingActivity");
                var shoppingActivity = sessionService.GetActivity<iShoppingActivity>(true);
                shoppingActivity.BarcodeScanner_BarcodeScanned(shoppingActivity, barcode);
            }

            Completed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The card is classified first because CardType is read right after. A card that is not
        /// stored value is not used here, and for a swipe-capable client the client's held swipe is
        /// cleared.
        /// </summary>
        private void MagneticStripeReader_MagstripeScanned(object sender, CardData e)
        {
            creditHandler.GetCardDataType(e);
            if (e.CardType == CardType.SV)
            {
                logger.Info("IdleActivity - MSR Swipe read - Stored Value card swipe");
                sessionService.GetActivity<iStoredValueActivity>(true).MagneticStripeReader_MagstripeScanned(this, e);
            }
            else if (creditHandler.Client is iCreditHandlerSwipe)
            {
                (creditHandler.Client as iCreditHandlerSwipe).ClearCardSwipe();
            }

            Completed?.Invoke(this, EventArgs.Empty);
        }

        private void FingerprintScanner_FingerprintScanned(object sender, FingerprintData fingerprintData)
        {
            logger.Info("IdleActivity FingerprintScanned - Fingerprint Scan Detected");
            sessionService.GetActivity<iStoredValueActivity>(true).FingerPrintScanner_FingerPrintScanned(this, fingerprintData);
            Completed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only marks the activity completed; the device handlers stay attached until Unfocus.
        /// </summary>
        public void Complete()
        {
            IsCompleted = true;
        }
    }
}
