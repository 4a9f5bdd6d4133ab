/*
 * Builds the magnetic stripe reader chosen by configuration and always returns an instance from
 * the switch: an unknown type or any exception while building yields the mock reader plus a device
 * alert. The Ingenico branch also reads the credit handler setting to put the stored value card
 * name into the reader's swipe prompt, and sets its checkout prompt from the language service.
 */
using ConfigurationService;
using LanguageService;
using NLog;
using System;
using System.Security.Cryptography.X509Certificates;

namespace DeviceService.Devices
{
    public static class MagneticStripeReader
    {
        private const string serviceName = "MagneticStripeReader";
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public static iMagneticStripeReader Factory(iConfigurationService configurationService, iDeviceService deviceService, iLanguageService languageService)
        {
            iMagneticStripeReader magneticStripeReader = null;
            // Read only for the log and alert text; the switch reads the same setting again with a
            // mock default.
            string key = configurationService.GetValue(SettingNames.DEVICES_MAGNETICSTRIPEREADER);
            logger.Info("MagneticStripeReader loading config, selecting device " + key);
            try
            {
                // A missing setting or None selects the mock without an alert; only a value outside
                // the known types reaches the default branch and raises one.
                switch (configurationService.GetValue(SettingNames.DEVICES_MAGNETICSTRIPEREADER, magneticStripeReaderTypes.MOCK))
                {
                    case magneticStripeReaderTypes.DYNASCAN:
                        magneticStripeReader = new Dynascan();
                        break;
                    case magneticStripeReaderTypes.HEARTLANDE3:
                        magneticStripeReader = new HeartlandE3();
                        break;
                    case magneticStripeReaderTypes.INGENICOUC285:
                        magneticStripeReader = new IngenicoUC285();
                        // An unset client counts as DEMO, so the prompt names the demo loyalty
                        // card.
                        creditHandlerClientTypes creditHandlerClient = configurationService.GetValue(SettingNames.CREDITHANDLER_CLIENT, creditHandlerClientTypes.DEMO);
                        string text = "Loyalty";
                        // The USATECH and HEARTLAND branches take the card name from their own
                        // configured stored value setting. For example, with the Heartland client
                        // the stored value name set for Heartland is formatted into the language
                        // template.
                        switch (creditHandlerClient)
                        {
                            case creditHandlerClientTypes.DEMO:
                                text = "Demo Loyalty";
                                break;
                            case creditHandlerClientTypes.USATECH:
                                text = configurationService.GetValue(SettingNames.CREDITHANDLER_ELBENEX_STOREDVALUENAME);
                                break;
                            case creditHandlerClientTypes.HEARTLAND:
                                text = configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_STOREDVALUENAME);
                                break;
                            default:
                                // Any other client puts its enum name in the prompt.
                                text = creditHandlerClient.ToString();
                                break;
                        }
                        ((IngenicoUC285)magneticStripeReader).CardSwipeText = String.Format(languageService.GetValue("INGENICO_SWIPE_STOREDVALUE"), text);
                        ((IngenicoUC285)magneticStripeReader).CheckoutText = languageService.GetValue("INGENICO_CHECKOUT");
                        break;
                    case magneticStripeReaderTypes.SecureMoir:
                        magneticStripeReader = new SecureMoir();
                        break;
                    case magneticStripeReaderTypes.None:
                    case magneticStripeReaderTypes.MOCK:
                        magneticStripeReader = new MockMagneticStripeReader();
                        break;
                    default:
                        magneticStripeReader = new MockMagneticStripeReader();
                        // The alert text is built by the device service and then logged as an
                        // error; the caller still receives a working mock.
                        logger.Error(deviceService.CreateDeviceServiceAlert("DeviceAlert", "MagneticStripeReader ConfigFailure - Configuration unrecognized " + key));
                        break;
                }
            }
            catch (Exception ex)
            {
                // Covers a failure in any device constructor or configuration read inside the try,
                // so startup continues with the mock.
                magneticStripeReader = new MockMagneticStripeReader();
                logger.Error(ex, deviceService.CreateDeviceServiceAlert("DeviceAlert", "MagneticStripeReader Failure - Failed to initialize " + key));
            }
            return magneticStripeReader;
        }
    }
}
