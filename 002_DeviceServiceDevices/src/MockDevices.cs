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

    /// <summary>
    /// No vending board wired: the board's display and keypad are kept here. Keys are entered
    /// after the prompt, "~" toggles the menu, a vend is recorded in Vends and shown, and
    /// OpenDoor/CloseDoor raise the door events.
    /// </summary>
    public class MockUCB : DeviceAbstract, iUCB
    {
        public event EventHandler<string> DisplayChanged;
        public event EventHandler DoorOpened;
        public event EventHandler DoorClosed;
        public string Display { get; private set; } = "SELECT";
        public List<int> Vends { get; } = new List<int>();
        private bool menu;

        public void SendKey(string key)
        {
            if (key == "~")
            {
                menu = !menu;
                SetDisplay(menu ? "MENU" : "SELECT");
            }
            else
            {
                SetDisplay(Display + " " + key);
            }
        }

        public void Vend(int slotNum, decimal price)
        {
            Vends.Add(slotNum);
            SetDisplay("VEND " + slotNum + " " + price.ToString("0.00"));
            SetDisplay("SELECT");
        }

        public void OpenDoor() { DoorOpened?.Invoke(this, EventArgs.Empty); }
        public void CloseDoor() { DoorClosed?.Invoke(this, EventArgs.Empty); }

        private void SetDisplay(string text)
        {
            Display = text;
            DisplayChanged?.Invoke(this, text);
        }
    }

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
