/*
 * Builds every service in an order set by their constructor dependencies and starts most of them
 * right after creating them. It then registers all kiosk activities with the session service,
 * names the idle one and starts the session. The credit handler is built early because
 * AlertService and the credit client factory both take it. It gets its client and starts only
 * after the devices and the fingerprint service are running. Middleware reboot events either
 * relaunch this program or restart the machine. OnExit stops the services in exactly the reverse
 * of their start order.
 */
using System.Windows;
using ConfigurationService;
using CreditHandler;
using DatabaseService;
using Discover.Ui.Activities;
using DeviceService;
using DeviceService.Devices;
using Discover.Ui.Services;
using FingerprintService;
using LanguageService;
using MiddlewareService;
using SessionService;
using ShoppingCartService;
using TemperatureMonitorService;
using UCBMonitorService;
using UdpMessageService;

namespace Discover.Ui
{
    /// <summary>
    /// The kiosk's start: creates the services, starts them, and opens View/MainWindow.xaml. The
    /// screens reach the services through these properties (ViewModelLocator.SubscribeServices).
    /// </summary>
    public partial class App : Application
    {
        public iConfigurationService ConfigurationService { get; private set; }
        public iLanguageService LanguageService { get; private set; }
        public iUdpMessageService UdpMessageService { get; private set; }
        public iDeviceService DeviceService { get; private set; }
        public iFingerprintService FingerprintService { get; private set; }
        public iCreditHandlerService CreditHandlerService { get; private set; }
        public iTemperatureMonitorService TempMonitorService { get; private set; }
        public iMiddlewareService MiddlewareService { get; private set; }
        public iShoppingCartService ShoppingCartService { get; private set; }
        public iUCBMonitorService UCBMonitorService { get; private set; }
        public iSessionService SessionService { get; private set; }
        public AlertService.iAlertService AlertService { get; private set; }
        public iImportContentService ImportContentService { get; private set; }
        public System.Windows.Media.MediaPlayer MediaPlayer { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            ConfigurationService = new ConfigurationService.ConfigurationService();
            MediaPlayer = new System.Windows.Media.MediaPlayer();

            LanguageService = new LanguageService.LanguageService();
            // Started first; the device service receives it at construction.
            LanguageService.Start();

            UdpMessageService = new UdpMessageService.UdpMessageService(ConfigurationService);
            UdpMessageService.Start();

            // The camera is set in the initializer, so it is in place before DeviceService.Start
            // runs.
            DeviceService = new DeviceService.DeviceService(ConfigurationService, LanguageService) { Camera = new FrontCamera() };
            // AlertService listens from the devices' start on, so an alert raised while they start
            // becomes an ALERT row; the services it listens to are only created here.
            CreditHandlerService = new CreditHandlerService(DeviceService, ConfigurationService);
            TempMonitorService = new TemperatureMonitorService.TemperatureMonitorService(DeviceService, ConfigurationService);
            SessionService = new SessionService.SessionService(ConfigurationService);
            AlertService = new AlertService.AlertService(DeviceService, TempMonitorService, SessionService, CreditHandlerService);
            DeviceService.Start();

            FingerprintService = new FingerprintService.FingerprintService(ConfigurationService);
            FingerprintService.Start();

            // The factory takes CreditHandlerService itself, so the service has to exist before
            // its client, and the client is set before Start.
            CreditHandlerService.SetCreditHandlerClient(CreditHandlerClient.Factory(DeviceService, CreditHandlerService, ConfigurationService));
            CreditHandlerService.Start();

            MiddlewareService = new MiddlewareService.MiddlewareService(DeviceService, TempMonitorService, CreditHandlerService, ConfigurationService, (int)EquipmentTypes.OMNIA);
            // The server's SoftReboot (and a finished provisioning) restarts the program, so the
            // services start again on the saved settings; HardReboot restarts the machine.
            MiddlewareService.SoftReboot += (s, a) => Dispatcher.Invoke(() => { System.Diagnostics.Process.Start(System.Environment.ProcessPath); Shutdown(); });
            // Unlike SoftReboot, this handler does not call Shutdown itself.
            MiddlewareService.Reboot += (s, a) => System.Diagnostics.Process.Start("shutdown", "/r /t 0");
            MiddlewareService.Start();

            // Built after MiddlewareService, which it takes in its constructor.
            ShoppingCartService = new ShoppingCartService.ShoppingCartService(ConfigurationService, MiddlewareService, CreditHandlerService);
            ShoppingCartService.Start();

            UCBMonitorService = new UCBMonitorService.UCBMonitorService(DeviceService);
            UCBMonitorService.Start();

            // Every activity is added, the idle one too, so that its Completed moves the focus on.
            var idleActivity = new IdleActivity(SessionService, DeviceService, CreditHandlerService, ShoppingCartService);
            SessionService.AddActivity(idleActivity);
            SessionService.AddActivity(new ShoppingActivity(SessionService, DeviceService, CreditHandlerService, ShoppingCartService));
            SessionService.AddActivity(new CheckoutActivity(SessionService, DeviceService, CreditHandlerService, UCBMonitorService, ShoppingCartService, UdpMessageService, ConfigurationService));
            SessionService.AddActivity(new StoredValueActivity(SessionService, DeviceService, CreditHandlerService, FingerprintService));
            SessionService.AddActivity(new StoredValueCashReloadActivity(SessionService, DeviceService, CreditHandlerService));
            SessionService.AddActivity(new StoredValueCreditReloadActivity(SessionService, DeviceService, CreditHandlerService));
            SessionService.AddActivity(new StoredValueRedeemPromoActivity(SessionService, DeviceService, CreditHandlerService));
            SessionService.AddActivity(new StoredValueRegisterFingerprintActivity(DeviceService, CreditHandlerService, FingerprintService));
            SessionService.AddActivity(new StoredValueUnregisterFingerprintActivity(DeviceService, CreditHandlerService, FingerprintService));
            SessionService.AddActivity(new SVCRegistrationActivity(SessionService, DeviceService, CreditHandlerService));
            SessionService.AddActivity(new OperatorMenuActivity());
            SessionService.AddActivity(new DeviceTestsActivity(SessionService, DeviceService));
            // Set after every AddActivity and before Start, and it points at the same instance
            // that was added.
            SessionService.IdleActivity = idleActivity;
            // Started only once every activity is registered.
            SessionService.Start();

            AlertService.Start();
            // Although built alongside the devices, the temperature monitor is one of the last
            // services started.
            TempMonitorService.Start();

            ImportContentService = new ImportContentService();
            ImportContentService.Start();

            // Called last, so Startup event handlers run only once every service is up.
            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Exact reverse of the start order; the null-conditional calls skip any service that
            // was never assigned.
            ImportContentService?.Stop();
            TempMonitorService?.Stop();
            AlertService?.Stop();
            SessionService?.Stop();
            UCBMonitorService?.Stop();
            ShoppingCartService?.Stop();
            MiddlewareService?.Stop();
            CreditHandlerService?.Stop();
            FingerprintService?.Stop();
            DeviceService?.Stop();
            UdpMessageService?.Stop();
            LanguageService?.Stop();
            base.OnExit(e);
        }
    }
}
