/*
 * Builds the payment client chosen by the CREDITHANDLER_CLIENT setting, taking the device it needs
 * from the device service and passing it the shared credit handler and configuration services.
 */
using DeviceService;
using DeviceService.Devices;
using ConfigurationService;
using NLog;

namespace CreditHandler
{
    public static class CreditHandlerClient
    {
        private readonly static Logger logger = LogManager.GetCurrentClassLogger();
        private const string serviceName = "CreditHandler";

        public static iCreditHandlerClient Factory(iDeviceService deviceService, iCreditHandlerService creditHandlerService, ConfigurationService.iConfigurationService configurationService)
        {
            iCreditHandlerClient ret = null;
            // This first read takes the raw text so the log and the unrecognized-value message can
            // show exactly what was configured.
            var creditHandler = configurationService.GetValue(ConfigurationService.SettingNames.CREDITHANDLER_CLIENT);
            logger.Info("CreditHandler client loading config, selecting client " + creditHandler);

            // The second read converts the setting to the client type enum, with Demo passed as
            // the default value.
            switch (configurationService.GetValue(ConfigurationService.SettingNames.CREDITHANDLER_CLIENT, ConfigurationService.creditHandlerClientTypes.Demo))
            {
                case ConfigurationService.creditHandlerClientTypes.Adaria:
                    ret = new Adaria(deviceService.GetDevice<iCastlesTerminal>(), creditHandlerService, configurationService);
                    break;
                case ConfigurationService.creditHandlerClientTypes.Swipe:
                    ret = new Swipe(deviceService.GetDevice<iCastlesTerminal>(), creditHandlerService, configurationService);
                    break;
                case ConfigurationService.creditHandlerClientTypes.ELBENEX:
                    ret = new ELBENEX(deviceService.GetDevice<iCardReader>(), creditHandlerService, configurationService);
                    break;

                case ConfigurationService.creditHandlerClientTypes.Heartland:
                    ret = new Heartland(creditHandlerService, configurationService);
                    break;

                case ConfigurationService.creditHandlerClientTypes.Castles:
                    // The Castles, OneCard and VeCashCard clients each receive their own new
                    // Heartland instance alongside the shared services.
                    ret = new CastlesPay(deviceService.GetDevice<iCastlesTerminal>(), creditHandlerService, new Heartland(creditHandlerService, configurationService), configurationService);
                    break;

                case ConfigurationService.creditHandlerClientTypes.OneCard:
                    ret = new OneCard(creditHandlerService, new Heartland(creditHandlerService, configurationService), configurationService);
                    break;

                case ConfigurationService.creditHandlerClientTypes.Demo:
                    ret = new Demo(configurationService);
                    break;

                case ConfigurationService.creditHandlerClientTypes.Nayax:
                    ret = new Nayax(deviceService.GetDevice<iNayaxTerminal>(), configurationService);
                    break;

                case ConfigurationService.creditHandlerClientTypes.VeCashCard:
                    ret = new VeCashCard(creditHandlerService, new Heartland(creditHandlerService, configurationService), configurationService);
                    break;

                case ConfigurationService.creditHandlerClientTypes.Rfid:
                    ret = new Rfid();
                    break;

                // Any other value still yields a mock client on the card reader; the failure is
                // reported through OnClientFailure, and whatever that call returns is logged as an
                // error.
                default:
                    ret = new MockCreditHandlerClient(deviceService.GetDevice<iCardReader>());
                    logger.Error(creditHandlerService.OnClientFailure("CreditHandler ConfigFailure - Configuration unrecognized " + creditHandler));
                    break;
            }

            // Every branch assigns a newly constructed client, so the result is not null unless a
            // constructor throws.
            return ret;
        }
    }
}
