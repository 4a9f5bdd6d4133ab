/*
 * Runs hardware checks. While focused, it subscribes to the barcode scanner, card reader, bill
 * validator, door switch and fingerprint scanner, and turns each device event into a
 * DeviceTestResult raised through TestPerformed. Bill acceptance is enabled on Focus and disabled
 * on Unfocus. Door events record the door state and trigger a sensor board read that reports
 * temperatures alongside it, and RefreshSensorBoard repeats that read after a one-second delay.
 * Results is a loosely typed array whose layout differs by device, so consumers must interpret it
 * per DeviceType.
 */
namespace SessionService
{
    using DeviceService;
    using DeviceService.Devices;
    using NLog;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Timers;

    public class DeviceTestsActivity : iDeviceTestsActivity
    {
        private const string ACTIVITY_NAME = "Device Test";

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Null until the first door event, so sensor reads before then report temperatures without
        /// a door state.
        /// </summary>
        private bool? doorOpen;
        private Timer sensorBoardTimer;

        private iSessionService sessionService;
        private iDeviceService deviceService;

        private iBarcodeScanner barcodeScanner;
        private iBillValidator billValidator;
        private iFingerprintScanner fingerprintScanner;
        private iMagneticStripeReader magneticStripeReader;
        private iSensorBoard sensorBoard;
        private iDoorSwitch doorSwitch;

        public event EventHandler<DeviceTestResult> TestPerformed;

        public event EventHandler Completed;

        public bool IsCompleted { get; set; }

        public bool IsFocused { get; private set; }

        public bool HasTimer { get { return false; } }

        public DeviceTestsActivity(iSessionService sessionService, iDeviceService deviceService)
        {
            this.sessionService = sessionService;
            this.deviceService = deviceService;
            IsCompleted = true;
        }

        public void Focus()
        {
            logger.Info($"{nameof(DeviceTestsActivity)} Focus - Attaching BCS/MSR/BV/SB/FP");
            IsFocused = true;
            IsCompleted = false;

            barcodeScanner = deviceService.GetDevice<iBarcodeScanner>();
            barcodeScanner.BarcodeScanned += BarcodeScanner_BarcodeScanned;

            magneticStripeReader = deviceService.GetDevice<iMagneticStripeReader>();
            magneticStripeReader.MagstripeScanned += MagneticStripeReader_MagstripeScanned;

            billValidator = deviceService.GetDevice<iBillValidator>();
            billValidator.BillInserted += BillValidator_BillInserted;
            billValidator.EnableAcceptance();

            // The sensor board is only stored, not subscribed; it is read on door events and by
            // RefreshSensorBoard.
            sensorBoard = deviceService.GetDevice<iSensorBoard>();

            doorSwitch = deviceService.GetDevice<iDoorSwitch>();
            doorSwitch.DoorClosed += SensorBoard_DoorClosed;
            doorSwitch.DoorOpened += SensorBoard_DoorOpened;

            fingerprintScanner = (iFingerprintScanner)deviceService?.GetDevice<iFingerprintScanner>();
            fingerprintScanner.FingerprintScanned += FingerprintScanner_FingerprintScanned;
        }

        /// <summary>
        /// Detaches every handler attached in Focus and turns bill acceptance off, but leaves
        /// IsCompleted unchanged.
        /// </summary>
        public void Unfocus()
        {
            logger.Info($"{nameof(DeviceTestsActivity)} Unfocus - Detaching BCS/MSR/BV/SB/FP");
            IsFocused = false;

            barcodeScanner.BarcodeScanned -= BarcodeScanner_BarcodeScanned;
            magneticStripeReader.MagstripeScanned -= MagneticStripeReader_MagstripeScanned;
            billValidator.BillInserted -= BillValidator_BillInserted;
            billValidator.DisableAcceptance();
            doorSwitch.DoorClosed -= SensorBoard_DoorClosed;
            doorSwitch.DoorOpened -= SensorBoard_DoorOpened;
            fingerprintScanner.FingerprintScanned -= FingerprintScanner_FingerprintScanned;
        }

        /// <summary>
        /// Scanner result layout: activity type, pass flag, then a message; an empty barcode counts
        /// as a failed test.
        /// </summary>
        private void BarcodeScanner_BarcodeScanned(object sender, string e)
        {
            sessionService.ActivityDetected(this, "Device Test OnActivity - Barcode Scanner Test Scan Read");

            var results = new List<object>();
            // The first element is this activity's own runtime type, while the tested device's
            // interface goes in DeviceType.
            results.Add(GetType());

            if (string.IsNullOrEmpty(e))
            {
                results.Add(false);
                results.Add("Scan Missing Barcode Data");
                logger.Error("Device Test - Test Missing Barcode Data");
            }
            else
            {
                results.Add(true);
                results.Add($"Scan Returned: {e}");
            }
            TestPerformed?.Invoke(this, new DeviceTestResult { DeviceType = typeof(iBarcodeScanner), Results = results.ToArray() });
        }

        /// <summary>
        /// Every inserted bill is a pass. The denomination is added as a raw value between the flag
        /// and the message, giving four elements instead of three. The message appends .00 to it,
        /// so a denomination of 5 reads "$5.00".
        /// </summary>
        private void BillValidator_BillInserted(object sender, BillValidatorEventArgs e)
        {
            sessionService.ActivityDetected(this, $"{ACTIVITY_NAME} OnActivity - Bill Validator Test ${e.Denomination}.00 Bill Inserted");
            var results = new List<object>();
            results.Add(GetType());
            results.Add(true);
            results.Add(e.Denomination);
            results.Add($"Successfully inserted ${e.Denomination}.00 bill");
            TestPerformed?.Invoke(this, new DeviceTestResult { DeviceType = typeof(iBillValidator), Results = results.ToArray() });
        }

        /// <summary>
        /// Any scan is reported as a pass; the fingerprint data itself is not inspected.
        /// </summary>
        private void FingerprintScanner_FingerprintScanned(object sender, FingerprintData fingerprintData)
        {
            sessionService.ActivityDetected(this, "Device Test OnActivity - Fingerprint Scanner Test Scan Read");

            var results = new List<object>();
            results.Add(GetType());
            results.Add(true);
            results.Add("Fingerprint Scanned");
            TestPerformed?.Invoke(this, new DeviceTestResult { DeviceType = typeof(iFingerprintScanner), Results = results.ToArray() });
        }

        /// <summary>
        /// Passes when masked track 2 data is present, then reports the reader's serial number and
        /// the masked data on separate lines.
        /// </summary>
        private void MagneticStripeReader_MagstripeScanned(object sender, CardData e)
        {
            sessionService.ActivityDetected(this, "Device Test OnActivity - MSR Test Swipe Read");

            var results = new List<object>();
            results.Add(GetType());
            if (!string.IsNullOrEmpty(e.Track2Masked))
            {
                results.Add(true);
                results.Add($"Device Serial: {magneticStripeReader.GetSerialNumber()}{System.Environment.NewLine}Data Returned: {e.Track2Masked}");
            }
            else
            {
                results.Add(false);
                results.Add("Missing Track 2 Data");
                logger.Error("Device Test - Test Missing Track2 Mask Data - unable to determine card type");
            }
            TestPerformed?.Invoke(this, new DeviceTestResult { DeviceType = typeof(iMagneticStripeReader), Results = results.ToArray() });
        }

        /// <summary>
        /// Door handlers only set the tri-state flag and reread the board, so every door change
        /// yields a sensor board result.
        /// </summary>
        private void SensorBoard_DoorOpened(object sender, EventArgs e)
        {
            this.doorOpen = true;
            ReadSensorBoard();
        }

        private void SensorBoard_DoorClosed(object sender, EventArgs e)
        {
            this.doorOpen = false;
            ReadSensorBoard();
        }

        /// <summary>
        /// The sensor layout differs from the others: there is no activity type or pass flag, just
        /// an optional OPENED or CLOSED string followed by a map from sensor key to formatted
        /// temperature. GetTemperatures is handed an empty dictionary and its returned pairs are
        /// copied, with missing readings shown as empty strings.
        /// </summary>
        private void ReadSensorBoard()
        {
            var temps = new Dictionary<int, string>();

            foreach (var sb in this.sensorBoard.GetTemperatures(new Dictionary<int, decimal?>()))
            {
                temps.Add(sb.Key, DisplayTemp(sb.Value));
            }

            var results = new List<object>();
            if (this.doorOpen.HasValue)
            {
                results.Add(this.doorOpen.Value ? "OPENED" : "CLOSED");
            }
            results.Add(temps);
            TestPerformed?.Invoke(this, new DeviceTestResult { DeviceType = typeof(iSensorBoard), Results = results.ToArray() });
        }

        /// <summary>
        /// Formats with at most one decimal and a °F suffix: 72.46 gives "72.5°F", 72 gives "72°F",
        /// and 0.5 gives ".5°F" because the # placeholder drops a zero integer part.
        /// </summary>
        public string DisplayTemp(decimal? temp)
        {
            if (temp.HasValue)
            {
                return String.Format("{0:#.#°F}", temp.Value);
            }
            return String.Empty;
        }

        /// <summary>
        /// As async void, it cannot be awaited by the caller, and the read runs only after the
        /// one-second delay has elapsed.
        /// </summary>
        public async void RefreshSensorBoard()
        {
            await Task.Delay(1000);
            ReadSensorBoard();
        }

        /// <summary>
        /// Only sets the flag; device subscriptions stay until Unfocus.
        /// </summary>
        public void Complete()
        {
            this.IsCompleted = true;
        }
    }

    /// <summary>
    /// Results is untyped; each handler above defines its own element order, and DeviceType says
    /// which layout applies.
    /// </summary>
    public class DeviceTestResult
    {
        public Type DeviceType { get; set; }

        public object[] Results { get; set; }
    }
}
