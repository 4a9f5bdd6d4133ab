/*
 * Runs a hardware test screen. While focused it subscribes to the barcode scanner, card reader,
 * bill validator, door switch and fingerprint scanner, and turns each device event into a
 * DeviceTestResult raised through TestPerformed. Results is an untyped array whose layout depends
 * on the device: scanner, reader and bill results start with the activity's type and a pass flag,
 * while sensor-board results hold an optional door state and a temperature map. Door events and
 * RefreshSensorBoard both lead to ReadSensorBoard, and Unfocus reverses the subscriptions made in
 * Focus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Drawing.Imaging;
using DeviceService.Devices;
using SessionService;
using NLog;
using System.Timers;

namespace Discover.Ui.Activities
{
    public class DeviceTestsActivity : iDeviceTestsActivity
    {
        private const string ACTIVITY_NAME = "Device Test";
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        
        private iSessionService sessionService;
        private DeviceService.iDeviceService deviceService;

        private iBarcodeScanner barcodeScanner;
        private iBillValidator billValidator;
        private iFingerprintScanner fingerprintScanner;
        private iCardReader magneticStripeReader;
        private iSensorBoard sensorBoard;
        private iDoorSwitch doorSwitch;

        /// <summary>
        /// Null until the first door event, so sensor results read before then hold only
        /// temperatures.
        /// </summary>
        private bool? doorOpen;
        private Timer sensorBoardTimer;

        public event EventHandler<DeviceTestResult> TestPerformed;
        public event EventHandler Completed;

        public bool IsCompleted { get; set; }
        public bool IsFocused { get; private set; }
        public bool HasTimer { get { return false; } }

        public DeviceTestsActivity(iSessionService sessionService, DeviceService.iDeviceService deviceService)
        {
            this.sessionService = sessionService;
            this.deviceService = deviceService;
            IsCompleted = true;
        }

        /// <summary>
        /// Also turns on bill acceptance so inserted bills can be tested, and MSR fallback for an
        /// IngenicoUC285 reader. Unfocus switches both off again.
        /// </summary>
        public void Focus()
        {
            logger.Info("DeviceTestsActivity Focus - Attaching BCS/MSR/BV/SB/FP");

            IsFocused = true;
            IsCompleted = false;

            barcodeScanner = deviceService.GetDevice<iBarcodeScanner>();
            barcodeScanner.BarcodeScanned += BarcodeScanner_BarcodeScanned;

            magneticStripeReader = deviceService.GetDevice<iCardReader>();
            magneticStripeReader.CardRead += MagneticStripeReader_MagstripeScanned;

            billValidator = deviceService.GetDevice<iBillValidator>();
            billValidator.BillInserted += BillValidator_BillInserted;
            billValidator.EnableAcceptance();
            
            sensorBoard = deviceService.GetDevice<iSensorBoard>();
            doorSwitch = deviceService.GetDevice<iDoorSwitch>();
            doorSwitch.DoorOpened += SensorBoard_DoorOpened;
            doorSwitch.DoorClosed += SensorBoard_DoorClosed;

            fingerprintScanner = deviceService?.GetDevice<iFingerprintScanner>();
            fingerprintScanner.FingerprintScanned += FingerprintScanner_FingerprintScanned;
            
            if (magneticStripeReader is IngenicoUC285) { (magneticStripeReader as IngenicoUC285).MsrFallbackEnabled = true; }
        }
        public void Unfocus()
        {
            logger.Info("DeviceTestsActivity Unfocus - Detaching BCS/MSR/BV/SB/FP");

            IsFocused = false;

            barcodeScanner.BarcodeScanned -= BarcodeScanner_BarcodeScanned;

            magneticStripeReader.CardRead -= MagneticStripeReader_MagstripeScanned;

            billValidator.BillInserted -= BillValidator_BillInserted;
            billValidator.DisableAcceptance();

            doorSwitch.DoorOpened -= SensorBoard_DoorOpened;
            doorSwitch.DoorClosed -= SensorBoard_DoorClosed;

            fingerprintScanner.FingerprintScanned -= FingerprintScanner_FingerprintScanned;
            
            if (magneticStripeReader is IngenicoUC285) { (magneticStripeReader as IngenicoUC285).MsrFallbackEnabled = false; }
        }

        /// <summary>
        /// Results layout: activity type, pass flag, message. A null or empty barcode is reported
        /// as a failed test rather than ignored.
        /// </summary>
        private void BarcodeScanner_BarcodeScanned(object sender, string e)
        {
            sessionService.ActivityDetected(this, "Device Test OnActivity - Barcode Scanner Test Scan Read");

            var results = new List<object>();
            results.Add(GetType());

            if (String.IsNullOrEmpty(e))
            {
                results.Add(false);
                results.Add("Scan Missing Barcode Data");
                logger.Error("Device Test - Test Missing Barcode Data");
            }
            else
            {
                results.Add(true);
                results.Add("Scan Returned: " + e);
            }

            TestPerformed?.Invoke(this, new DeviceTestResult
            {
                DeviceType = typeof(iBarcodeScanner),
                Results = results.ToArray()
            });
        }

        /// <summary>
        /// Bill results insert the denomination between the pass flag and the message, so consumers
        /// must read Results according to DeviceType. Example: a denomination of 20 gives
        /// "Successfully inserted $20.00 bill".
        /// </summary>
        private void BillValidator_BillInserted(object sender, BillValidatorEventArgs e)
        {
            sessionService.ActivityDetected(this, String.Format("{0} OnActivity - Bill Validator Test ${1}.00 Bill Inserted", ACTIVITY_NAME, e.Denomination));

            var results = new List<object>();
            results.Add(GetType());
            results.Add(true);
            results.Add(e.Denomination);
            results.Add(String.Format("Successfully inserted ${0}.00 bill", e.Denomination));

            TestPerformed?.Invoke(this, new DeviceTestResult
            {
                DeviceType = typeof(iBillValidator),
                Results = results.ToArray()
            });
        }

        private void FingerprintScanner_FingerprintScanned(object sender, FingerprintData fingerprintData)
        {
            sessionService.ActivityDetected(this, "Device Test OnActivity - Fingerprint Scanner Test Scan Read");

            var results = new List<object>();
            results.Add(GetType());
            results.Add(true);
            results.Add("Fingerprint Scanned");

            TestPerformed?.Invoke(this, new DeviceTestResult
            {
                DeviceType = typeof(iFingerprintScanner),
                Results = results.ToArray()
            });
        }

        /// <summary>
        /// Passes when masked track 2 data is present, and reports the reader's serial number along
        /// with it.
        /// </summary>
        private void MagneticStripeReader_MagstripeScanned(object sender, CardData e)
        {
            sessionService.ActivityDetected(this, "Device Test OnActivity - MSR Test Swipe Read");

            var results = new List<object>();
            results.Add(GetType());

            if (!String.IsNullOrEmpty(e.Track2Masked))
            {
                results.Add(true);
                results.Add("Device Serial: " + magneticStripeReader.GetSerialNumber() + Environment.NewLine + "Data Returned: " + e.Track2Masked);

            }
            else
            {
                results.Add(false);
                results.Add("Missing Track 2 Data");
                logger.Error("Device Test - Test Missing Track2 Mask Data - unable to determine card type");
            }

            TestPerformed?.Invoke(this, new DeviceTestResult
            {
                DeviceType = typeof(iCardReader),
                Results = results.ToArray()
            });
        }

        private void SensorBoard_DoorOpened(object sender, EventArgs e)
        {
            doorOpen = true;
            ReadSensorBoard();
        }
        private void SensorBoard_DoorClosed(object sender, EventArgs e)
        {
            doorOpen = false;
            ReadSensorBoard();
        }
        /// <summary>
        /// Passes an empty dictionary to GetTemperatures and formats each returned reading. Results
        /// starts with "OPENED" or "CLOSED" only after a door event has been seen, followed by the
        /// map from sensor key to text.
        /// </summary>
        private void ReadSensorBoard()
        {
            var temps = new Dictionary<int, string>();
            foreach (var temp in sensorBoard.GetTemperatures(new Dictionary<int, decimal?>()))
            {
                temps.Add(temp.Key, DisplayTemp(temp.Value));
            }

            var results = new List<object>();
            if (doorOpen.HasValue)
            {
                results.Add(doorOpen.Value ? "OPENED" : "CLOSED");
            }
            results.Add(temps);

            TestPerformed?.Invoke(this, new DeviceTestResult
            {
                DeviceType = typeof(iSensorBoard),
                Results = results.ToArray()
            });
        }

        /// <summary>
        /// Uses one optional decimal and a °F suffix, and a missing reading becomes an empty
        /// string. Example: 38.26 gives "38.3°F" and 0.5 gives ".5°F", with the current culture's
        /// decimal separator.
        /// </summary>
        public string DisplayTemp(decimal? temp)
        {
            return temp.HasValue
                ? String.Format("{0:#.#°F}", temp.Value)
                : String.Empty;
        }

        /// <summary>
        /// As an async void method it cannot be awaited. It returns to the caller at once, reads
        /// the sensor board a second later, and exceptions from that read do not reach the caller.
        /// </summary>
        public async void RefreshSensorBoard()
        {
            await Task.Delay(1000);
            ReadSensorBoard();
        }

        /// <summary>
        /// Only marks the activity completed; device handlers stay attached until Unfocus.
        /// </summary>
        public void Complete()
        {
            IsCompleted = true;
        }
    }

    /// <summary>
    /// DeviceType is the device interface that was tested; the layout of Results depends on it.
    /// </summary>
    public class DeviceTestResult
    {
        public Type DeviceType { get; set; }
        public object[] Results { get; set; }
    }
}
