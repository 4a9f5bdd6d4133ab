using System;
using System.Collections.Generic;
using DPUruNet;

namespace DeviceService.Devices
{
    /// <summary>
    /// Base of the card reader that stands in where no reader is configured or found.
    /// </summary>
    public class MockCardReader : DeviceAbstract { }

    /// <summary>
    /// The scanner as the screens see it: a scan, read or typed on the manual-barcode screen, is
    /// handed to ScanBarcode.
    /// </summary>
    public class MockBarcodeScanner : DeviceAbstract, iBarcodeScanner
    {
        public event EventHandler<string> BarcodeScanned;

        public void ScanBarcode(string barcode)
        {
            BarcodeScanned?.Invoke(this, barcode);
        }
    }

    /// <summary>
    /// Fingerprint scanner without a reader: a template handed to OnFingerprintScanned is reported
    /// as a scan.
    /// </summary>
    public class MockFingerprintScanner : DeviceAbstract, iFingerprintScanner
    {
        public event EventHandler<FingerprintData> FingerprintScanned;
        private bool capturing;

        public void CaptureFingerprint()
        {
            capturing = true;
        }

        public void OnFingerprintScanned(Fmd fmd)
        {
            FingerprintScanned?.Invoke(this, new FingerprintData { Fmd = fmd, FmdData = fmd.ToXml(), IsValidScan = capturing });
            capturing = false;
        }
    }

    /// <summary>
    /// No bill validator fitted: no bill is ever taken.
    /// </summary>
    public class MockBillValidator : DeviceAbstract, iBillValidator
    {
#pragma warning disable CS0067
        public event EventHandler<BillValidatorEventArgs> BillInserted;
        public event EventHandler CashBoxAttached;
        public event EventHandler CashBoxRemoved;
        public event EventHandler Cheated;
        public event EventHandler JammedBillDetected;
#pragma warning restore CS0067
        public void EnableAcceptance() { }
        public void DisableAcceptance() { }
    }

    /// <summary>
    /// No sensor board fitted: there are no probes to add readings for.
    /// </summary>
    public class MockSensorBoard : DeviceAbstract, iSensorBoard
    {
        public Dictionary<int, decimal?> GetTemperatures(Dictionary<int, decimal?> temperatures)
        {
            return temperatures;
        }
    }

    public class MockUCB : DeviceAbstract, iUCB { }

    /// <summary>
    /// No badge reader fitted.
    /// </summary>
    public class MockRfidReader : DeviceAbstract, iRfidReader
    {
#pragma warning disable CS0067
        public event EventHandler<string> BadgeScanned;
#pragma warning restore CS0067
    }

    /// <summary>
    /// No camera in the back end: the front camera joins with the screens' project.
    /// </summary>
    public class MockCamera : DeviceAbstract, iCamera
    {
#pragma warning disable CS0067
        public event EventHandler<System.Drawing.Bitmap> FrameChanged;
#pragma warning restore CS0067
    }
}
