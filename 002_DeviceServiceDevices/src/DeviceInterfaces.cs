using System;
using System.Collections.Generic;
using DeviceService.Helpers;

namespace DeviceService.Devices
{
    public interface iDevice
    {
        void Start();
        void Stop();
        bool Status();
    }

    /// <summary>
    /// Base of devices with nothing to start or stop.
    /// </summary>
    public abstract class DeviceAbstract : iDevice
    {
        public virtual void Start() { }
        public virtual void Stop() { }
        public virtual bool Status() { return true; }
    }

    public class DeviceAlertArgs : EventArgs { }

    public interface iBarcodeScanner : iDevice
    {
        event EventHandler<string> BarcodeScanned;
        void ScanBarcode(string barcode);
    }

    public interface iFingerprintScanner : iDevice
    {
        event EventHandler<FingerprintData> FingerprintScanned;
        void CaptureFingerprint();
    }

    public interface iBillValidator : iDevice
    {
        event EventHandler<BillValidatorEventArgs> BillInserted;
        event EventHandler CashBoxAttached;
        event EventHandler CashBoxRemoved;
        event EventHandler Cheated;
        event EventHandler JammedBillDetected;
        void EnableAcceptance();
        void DisableAcceptance();
    }

    public interface iDoorSwitch
    {
        event EventHandler DoorOpened;
        event EventHandler DoorClosed;
    }

    public interface iToggleSwitch
    {
        bool IsDoorOpen { get; set; }
    }

    public interface iSensorBoard : iDevice
    {
        /// <summary>
        /// Adds each sensor's reading (null where a probe gives none) to temperatures and returns it.
        /// </summary>
        Dictionary<int, decimal?> GetTemperatures(Dictionary<int, decimal?> temperatures);
    }

    public interface iCamera : iDevice
    {
        event EventHandler<System.Drawing.Bitmap> FrameChanged;
    }

    /// <summary>
    /// The vending board: its display text, its keypad, vending a slot, the operator door.
    /// </summary>
    public interface iUCB : iDevice
    {
        event EventHandler<string> DisplayChanged;
        event EventHandler DoorOpened;
        event EventHandler DoorClosed;
        string Display { get; }
        void SendKey(string key);
        void Vend(int slotNum, decimal price);
    }

    public interface iRfidReader : iDevice
    {
        event EventHandler<string> BadgeScanned;
    }

    public interface iEmvReader
    {
        void StartEmv();
        void StopEmv();
    }

    public interface iCastlesTerminal : iDevice
    {
        string SerialNumber { get; set; }
        string Version { get; set; }
        bool Offline { get; set; }
        string IpAddress { get; set; }
        int CellularReception { get; set; }
        int PendingTransactions { get; set; }
        /// <summary>
        /// Runs the command on the terminal's port and returns when it has completed or timed out.
        /// </summary>
        void SubmitCommand(iSerialCommand command);
        void AddRunnerCommand(string name, RunnerCommand runnerCommand);
        void setCommandDelay(int milliseconds);
    }

    public interface iNayaxTerminal : iDevice
    {
        event EventHandler SessionBegin;
        event EventHandler<bool> SaleTransactionCompleted;
        void SaleSession(decimal amount);
        void CancelSession();
    }
}
