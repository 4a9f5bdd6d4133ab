using System;
using System.Collections.Generic;
using System.Linq;
using ConfigurationService;
using DeviceService.Devices;
using LanguageService;
using NLog;

namespace DeviceService
{
    /// <summary>
    /// Builds one device per device interface from the Devices.* settings and starts them. Where a
    /// device is not fitted, or its hardware can't be had, a plain stand-in takes its place, so every
    /// interface that callers listen to is answered.
    /// </summary>
    public class DeviceService : iDeviceService
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly iConfigurationService configurationService;
        private readonly iLanguageService languageService;
        private readonly List<object> devices = new List<object>();

        public event EventHandler<string> DeviceAlert;

        /// <summary>
        /// The camera App hands in before Start (FrontCamera is built with the screens); a stand-in without one.
        /// </summary>
        public iCamera Camera { get; set; }

        public DeviceService(iConfigurationService configurationService, iLanguageService languageService)
        {
            this.configurationService = configurationService;
            this.languageService = languageService;
        }

        public void Start()
        {
            devices.Clear();
            devices.Add(MagneticStripeReader.Factory(configurationService, this, languageService));
            devices.Add(new MockBarcodeScanner());
            devices.Add(new MockFingerprintScanner());
            devices.Add(Setting("Devices.BillValidatorReader") == "AE281U5M" ? new AE281U5M() : (object)new MockBillValidator());
            devices.Add(Setting("Devices.SensorBoard") == "VE1015234" ? new VE1015234() : (object)new MockSensorBoard());
            devices.Add(new AValueGPIO(0, 0));
            devices.Add(Setting("Devices.RfidReader") == "PcProxPlus" ? new PcProxPlus() : (object)new MockRfidReader());
            devices.Add(Camera ?? (object)new MockCamera());
            devices.Add(new MockUCB());
            devices.Add(new NayaxTerminal());
            if (Setting("Devices.CastlesTerminal") == "UPT1000")
                devices.Add(new UPT1000(Setting("Devices.UPT1000Port")));

            foreach (var device in devices.OfType<iDevice>())
            {
                try
                {
                    device.Start();
                }
                catch (Exception e)
                {
                    logger.Error(e, CreateDeviceServiceAlert("DeviceAlert", device.GetType().Name + " Failure - Failed to start"));
                }
            }
            logger.Info("DeviceService - started " + string.Join(", ", devices.Select(d => d.GetType().Name)));
        }

        public void Stop()
        {
            foreach (var device in devices.OfType<iDevice>())
            {
                try
                {
                    device.Stop();
                }
                catch (Exception e)
                {
                    logger.Error(e, "DeviceService - " + device.GetType().Name + " failed to stop");
                }
            }
        }

        /// <summary>
        /// The device that implements T; null only for a device not fitted (the castles terminal).
        /// </summary>
        public T GetDevice<T>()
        {
            return devices.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Reports a device fault to DeviceAlert's listeners and returns its text for the log.
        /// </summary>
        public string CreateDeviceServiceAlert(string type, string message)
        {
            var alert = type + " - " + message;
            DeviceAlert?.Invoke(this, alert);
            return alert;
        }

        private string Setting(string name)
        {
            return configurationService.GetValue(name) ?? string.Empty;
        }
    }
}
