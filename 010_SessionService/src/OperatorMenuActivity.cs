/*
 * Tracks only focus and completion state for the operator menu: Focus marks it focused and not
 * completed, while Unfocus and Complete mark it completed. No device is attached, and neither
 * declared event is raised by this class.
 */
namespace SessionService
{
    using DeviceService;
    using DeviceService.Devices;
    using DatabaseService;
    using NLog;
    using System;
    using System.Timers;
    using CreditHandler;
    using Discover.Ui.Activities;

    public class OperatorMenuActivity : iOperatorMenuActivity
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private iSessionService sessionService;
        private iDeviceService deviceService;
        private iCreditHandlerService creditHandler;

        private iBarcodeScanner barcodeScanner;
        private iMagneticStripeReader magneticStripeReader;

        public event EventHandler<string> ActivityDetected;

        public event EventHandler Completed;

        public bool IsCompleted { get; set; }

        public bool IsFocused { get; private set; }

        public bool HasTimer { get { return false; } }

        /// <summary>
        /// Starts completed, like the other activities, until Focus clears the flag.
        /// </summary>
        public OperatorMenuActivity()
        {
            IsCompleted = true;
        }

        public void Focus()
        {
            logger.Info($"OperatorMenuActivity Focus");
            IsFocused = true;
            IsCompleted = false;
        }

        public void Unfocus()
        {
            logger.Info($"OperatorMenuActivity Unfocus");
            IsFocused = false;
            IsCompleted = true;
        }

        public void Complete()
        {
            IsCompleted = true;
        }
    }
}
