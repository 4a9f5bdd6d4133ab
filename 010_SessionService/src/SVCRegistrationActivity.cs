/*
 * Lets a kiosk session register a stored value card by listening to the magnetic stripe reader
 * while the activity is focused. Focus subscribes to the reader's swipe event and Unfocus removes
 * that handler, so each swipe in between reaches the scan handler. For each swipe, the handler
 * tells the session service about the activity, asks the credit handler to classify the card, and
 * raises CardSwiped. CardSwiped carries the masked track 2 data for a stored value card, or an
 * empty string when the card is another type or that data is missing.
 */
using System;
using CreditHandler;
using DeviceService;
using DeviceService.Devices;
using NLog;
using System.Runtime.CompilerServices;

namespace SessionService
{
    public class SVCRegistrationActivity : iSVCRegistrationActivity
    {
        private Logger logger = LogManager.GetCurrentClassLogger();

        private iCreditHandlerService creditHandlerService;
        private iDeviceService deviceService;
        private iSessionService sessionService;
        private iMagneticStripeReader magneticStripeReader;

        public event EventHandler<string> CardSwiped;

        public SVCRegistrationActivity(iSessionService sessionService, iDeviceService deviceService, iCreditHandlerService creditHandlerService)
        {
            this.deviceService = deviceService;
            this.sessionService = sessionService;
            this.creditHandlerService = creditHandlerService;
            // Starts as completed, and Complete sets the same value, so no code here ever makes
            // IsCompleted false.
            this.IsCompleted = true;
        }

        public void Focus()
        {
            logger.Info("StoredValueCardRegistrationActivity Focus - Subscribe to MSR");
            // The reader is cached in a field so that Unfocus can detach the handler from the same
            // device.
            this.magneticStripeReader = this.deviceService?.GetDevice<iMagneticStripeReader>();
            this.magneticStripeReader.MagstripeScanned += this.MagneticStripeReader_MagstripeScanned;
            IsFocused = true;
        }



        public void Unfocus()
        {
            logger.Info("StoredValueCardRegistrationActivity Unfocus - Unsubscribe from MSR");
            IsFocused = false;
            // Expects Focus to have run first, because it uses the reader stored there.
            this.magneticStripeReader.MagstripeScanned -= this.MagneticStripeReader_MagstripeScanned;
        }

        private void MagneticStripeReader_MagstripeScanned(object sender, CardData e)
        {
            // Reports activity for every swipe, whatever the card type, before the card is
            // examined.
            this.sessionService.ActivityDetected(this, "StoredValueCardRegistrationActivity MagstripeScanned - MSR Test Swipe Read");
            // The return value is ignored, and the card type is read from e after this call.
            this.creditHandlerService.GetCardDataType(e);
            if(e.CardType == CardType.StoredValue)
            {
                // A stored value card without masked track 2 data is treated like a wrong card, so
                // listeners see an empty string.
                if (string.IsNullOrEmpty(e.Track2Masked))
                {
                    logger.Error("StoredValueCardRegistrationActivity MagstripeScanned - Missing Track2 Mask Data - unable to determine card type");
                    this.CardSwiped?.Invoke(this, string.Empty);
                    return;
                }
                this.CardSwiped?.Invoke(this, e.Track2Masked);
            } else
            {
                logger.Error("StoredValueCardRegistrationActivity MagstripeScanned - Swiped card was not a stored value card");
                this.CardSwiped?.Invoke(this, string.Empty);
            }
        }
        public void Complete()
        {
            IsCompleted = true;
        }

        public event EventHandler Completed;
        public bool IsCompleted { get; set; }
        public bool IsFocused { get; private set; }
        /// <summary>
        /// Always true for this activity.
        /// </summary>
        public bool HasTimer => true;
    }
}
