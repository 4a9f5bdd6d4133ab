using System.Windows;
using ConfigurationService;
using CreditHandler;
using DeviceService;
using FingerprintService;
using LanguageService;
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

        protected override void OnStartup(StartupEventArgs e)
        {
            ConfigurationService = new ConfigurationService.ConfigurationService();

            LanguageService = new LanguageService.LanguageService();
            LanguageService.Start();

            UdpMessageService = new UdpMessageService.UdpMessageService(ConfigurationService);
            UdpMessageService.Start();

            DeviceService = new DeviceService.DeviceService(ConfigurationService, LanguageService);
            DeviceService.Start();

            FingerprintService = new FingerprintService.FingerprintService(ConfigurationService);
            FingerprintService.Start();

            CreditHandlerService = new CreditHandlerService(DeviceService, ConfigurationService);
            CreditHandlerService.SetCreditHandlerClient(CreditHandlerClient.Factory(DeviceService, CreditHandlerService, ConfigurationService));
            CreditHandlerService.Start();

            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            CreditHandlerService?.Stop();
            FingerprintService?.Stop();
            DeviceService?.Stop();
            UdpMessageService?.Stop();
            LanguageService?.Stop();
            base.OnExit(e);
        }
    }
}
