/*
 * Records alerts raised elsewhere in the program by writing each one as a message of type
 * MessageTypes.Alert through DatabaseService.MessageExtension.CreateNew. Handlers for the session,
 * temperature, device and credit services are attached in the constructor and are never detached
 * in this class. Bill validator and door switch handlers are attached in Start and detached in
 * Stop. Each handler writes one message whose subject is a fixed event name, except session
 * activity alerts, which supply their own subject and body. String payloads become the body, while
 * EventArgs events write an empty body.
 */
using System;

namespace AlertService
{
    public interface iAlertService
    {
        /// <summary>
        /// A body left out is passed on as null rather than being replaced with an empty string.
        /// </summary>
        void CreateNewAlert(string subject, string body = null);

        void Start();

        void Stop();
    }

    public class AlertService : iAlertService
    {
        private const string SERVICE_NAME = "Alert Service";

        private DeviceService.iDeviceService deviceService;
        private TemperatureMonitorService.iTemperatureMonitorService tempMonService;
        private SessionService.iSessionService sessionService;
        private CreditHandler.iCreditHandlerService creditHandlerService;
        private ShoppingCartService.iShoppingCartService shoppingCartService;
        /// <summary>
        /// Set by Start and stays null when the device service has no bill validator, so Stop
        /// checks it before detaching.
        /// </summary>
        private DeviceService.Devices.iBillValidator billValidator;
        /// <summary>
        /// Set by Start and stays null when the device service has no door switch, so Stop checks
        /// it before detaching.
        /// </summary>
        private DeviceService.Devices.iDoorSwitch doorSwitch;

        private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource();

        /// <summary>
        /// Each service argument is dereferenced here to attach handlers, so all four must be
        /// non-null. Their alerts are recorded from construction onward, even before Start is
        /// called.
        /// </summary>
        public AlertService(DeviceService.iDeviceService deviceService, TemperatureMonitorService.iTemperatureMonitorService tempMonService, SessionService.iSessionService sessionService, CreditHandler.iCreditHandlerService creditHandlerService)
        {
            this.deviceService = deviceService;
            this.tempMonService = tempMonService;
            this.sessionService = sessionService;
            this.creditHandlerService = creditHandlerService;

            this.sessionService.SessionTimeout += SessionService_SessionTimeout;
            this.sessionService.SessionActivityAlert += SessionService_SessionActivityAlert;

            this.tempMonService.TemperatureLockoutTriggered += TempMonService_TemperatureLockoutTriggered;
            this.tempMonService.TemperatureThresholdExceeded += TempMonService_TemperatureThresholdExceeded;

            this.deviceService.DeviceAlert += DeviceService_DeviceAlert;

            this.creditHandlerService.TransactionFailure += CreditHandlerService_TransactionFailure;
            this.creditHandlerService.PendingOfflineTransactions += CreditHandlerService_PendingOfflineTransactions;
            this.creditHandlerService.AuthorizationFailure += CreditHandlerService_AuthorizationFailure;
        }

        public void CreateNewAlert(string subject, string body = null)
        {
            // The second argument is String.Empty here, while every event handler below passes
            // null in that position.
            DatabaseService.MessageExtension.CreateNew(DatabaseService.MessageTypes.Alert, String.Empty, subject, body);
        }
        
        /// <summary>
        /// Calling Start twice without Stop in between would attach each handler twice, and each
        /// device event would then write two messages.
        /// </summary>
        public void Start()
        {
            //create device alerts
            billValidator = deviceService.GetDevice<DeviceService.Devices.iBillValidator>();
            // A null result means no bill validator is available, and its alerts are skipped
            // rather than raising an error.
            if (billValidator != null)
            {
                billValidator.CashBoxAttached += BillValidator_CashBoxAttached;
                billValidator.CashBoxRemoved += BillValidator_CashBoxRemoved;
                billValidator.Cheated += BillValidator_Cheated;
                billValidator.JammedBillDetected += BillValidator_JammedBillDetected;
            }

            doorSwitch = deviceService.GetDevice<DeviceService.Devices.iDoorSwitch>();
            if (doorSwitch != null)
            {
                doorSwitch.DoorClosed += SensorBoard_DoorClosed;
                doorSwitch.DoorOpened += SensorBoard_DoorOpened;
            }
        }

        /// <summary>
        /// Stop only detaches the device handlers that Start attached. Service-level alerts
        /// subscribed in the constructor are still recorded after Stop.
        /// </summary>
        public void Stop()
        {
            if (billValidator != null)
            {
                billValidator.CashBoxAttached -= BillValidator_CashBoxAttached;
                billValidator.CashBoxRemoved -= BillValidator_CashBoxRemoved;
                billValidator.Cheated -= BillValidator_Cheated;
                billValidator.JammedBillDetected -= BillValidator_JammedBillDetected;
            }

            if (doorSwitch != null)
            {
                doorSwitch.DoorClosed -= SensorBoard_DoorClosed;
                doorSwitch.DoorOpened -= SensorBoard_DoorOpened;
            }
        }

        /// <summary>
        /// The event's string becomes the message body, for example a device alert with text e is
        /// stored with subject "DeviceAlert" and body e.
        /// </summary>
        private void DeviceService_DeviceAlert(object sender, string e)
        {
            DatabaseService.MessageExtension.CreateNew(DatabaseService.MessageTypes.Alert, null, "DeviceAlert", e);
        }

        private void CreditHandlerService_PendingOfflineTransactions(object sender, string e)
        {
            DatabaseService.MessageExtension.CreateNew(DatabaseService.MessageTypes.Alert, null, "PendingOfflineTransactions", e);
        }

        private void CreditHandlerService_TransactionFailure(object sender, string e)
        {
            DatabaseService.MessageExtension.CreateNew(DatabaseService.MessageTypes.Alert, null, "TransactionFailure", e);
        }

        private void CreditHandlerService_AuthorizationFailure(object sender, string e)
        {
            DatabaseService.MessageExtension.CreateNew(DatabaseService.MessageTypes.Alert, null, "AuthorizationFailure", e);
        }

        /// <summary>
        /// Door events carry no data, so the message body is an empty string.
        /// </summary>
        private void SensorBoard_DoorOpened(object sender, EventArgs e)
        {
            DatabaseService.MessageExtension.CreateNew(DatabaseService.MessageTypes.Alert, null, "DoorOpened", String.Empty);
        }

        private void SensorBoard_DoorClosed(object sender, EventArgs e)
        {
            DatabaseService.MessageExtension.CreateNew(DatabaseService.MessageTypes.Alert, null, "DoorClosed", String.Empty);
        }

        /// <summary>
        /// Like every bill validator handler, this one is only active between Start and Stop, and
        /// only when a validator was found.
        /// </summary>
        private void BillValidator_Cheated(object sender, EventArgs e)
        {
            DatabaseService.MessageExtension.CreateNew(DatabaseService.MessageTypes.Alert, null, "Cheated", String.Empty);
        }

        private void BillValidator_CashBoxRemoved(object sender, EventArgs e)
        {
            DatabaseService.MessageExtension.CreateNew(DatabaseService.MessageTypes.Alert, null, "CashBoxRemoved", String.Empty);
        }

        private void BillValidator_CashBoxAttached(object sender, EventArgs e)
        {
            DatabaseService.MessageExtension.CreateNew(DatabaseService.MessageTypes.Alert, null, "CashBoxAttached", String.Empty);
        }

        private void BillValidator_JammedBillDetected(object sender, EventArgs e)
        {
            DatabaseService.MessageExtension.CreateNew(DatabaseService.MessageTypes.Alert, null, "JammedBillDetected", String.Empty);
        }

        /// <summary>
        /// The subject is "TemperatureThreshold", which does not match the event name, so anything
        /// that searches stored alerts must use this exact text.
        /// </summary>
        private void TempMonService_TemperatureThresholdExceeded(object sender, string e)
        {
            DatabaseService.MessageExtension.CreateNew(DatabaseService.MessageTypes.Alert, null, "TemperatureThreshold", e);
        }

        /// <summary>
        /// Stored under the subject "TemperatureLockout", with the temperature service's string as
        /// the body.
        /// </summary>
        private void TempMonService_TemperatureLockoutTriggered(object sender, string e)
        {
            DatabaseService.MessageExtension.CreateNew(DatabaseService.MessageTypes.Alert, null, "TemperatureLockout", e);
        }

        /// <summary>
        /// Subject and body are taken from the ActivityAlert, so the session service, not this
        /// class, chooses how the message reads.
        /// </summary>
        private void SessionService_SessionActivityAlert(object sender, SessionService.ActivityAlert e)
        {
            DatabaseService.MessageExtension.CreateNew(DatabaseService.MessageTypes.Alert, null, e.Subject, e.Body);
        }

        /// <summary>
        /// Timeouts carry no data, so they are stored with the fixed subject "SessionTimeout" and
        /// an empty body.
        /// </summary>
        private void SessionService_SessionTimeout(object sender, EventArgs e)
        {
            DatabaseService.MessageExtension.CreateNew(DatabaseService.MessageTypes.Alert, null, "SessionTimeout", String.Empty);
        }
    }
}
