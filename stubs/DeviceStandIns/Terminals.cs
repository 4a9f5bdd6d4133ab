// Stand-ins for devices that can't be had, built into Backend because they implement its device
// interfaces: the Nayax card terminal, the AE281U5M bill validator (Devices.BillValidatorReader) and the
// VE1015234 sensor board (Devices.SensorBoard) and the PcProxPlus badge reader (Devices.RfidReader).
using System;
using System.Collections.Generic;

namespace DeviceService.Devices
{
    /// <summary>
    /// A sale session waits for a card: PresentCard begins it, and the terminal answers the sale,
    /// approving it when the card is one it knows (Cards: number and available funds) whose funds
    /// cover the amount, which it takes off. Without a card the session runs until cancelled.
    /// </summary>
    public class NayaxTerminal : DeviceAbstract, iNayaxTerminal
    {
        public event EventHandler SessionBegin;
        public event EventHandler<bool> SaleTransactionCompleted;
        public decimal? SessionAmount { get; private set; }
        public Dictionary<string, decimal> Cards { get; } = new Dictionary<string, decimal>();

        public void SaleSession(decimal amount) { SessionAmount = amount; }

        public void CancelSession() { SessionAmount = null; }

        public void PresentCard(string cardNumber)
        {
            decimal? amount = SessionAmount;
            if (amount == null) return;
            SessionBegin?.Invoke(this, EventArgs.Empty);
            bool approved;
            lock (Cards)
            {
                approved = Cards.TryGetValue(cardNumber, out decimal funds) && funds >= amount;
                if (approved) Cards[cardNumber] = funds - amount.Value;
            }
            SessionAmount = null;
            SaleTransactionCompleted?.Invoke(this, approved);
        }
    }

    /// <summary>
    /// Takes a bill only while acceptance is enabled; each one taken raises BillInserted.
    /// </summary>
    public class AE281U5M : DeviceAbstract, iBillValidator
    {
        public event EventHandler<BillValidatorEventArgs> BillInserted;
        public event EventHandler CashBoxAttached;
        public event EventHandler CashBoxRemoved;
#pragma warning disable CS0067
        public event EventHandler Cheated;
        public event EventHandler JammedBillDetected;
#pragma warning restore CS0067
        private bool accepting;

        public void EnableAcceptance() { accepting = true; }
        public void DisableAcceptance() { accepting = false; }

        /// <summary>
        /// A bill is fed in; false when it is returned.
        /// </summary>
        public bool InsertBill(int denomination)
        {
            if (!accepting) return false;
            BillInserted?.Invoke(this, new BillValidatorEventArgs { Denomination = denomination });
            return true;
        }

        public void RemoveCashBox() { CashBoxRemoved?.Invoke(this, EventArgs.Empty); }
        public void AttachCashBox() { CashBoxAttached?.Invoke(this, EventArgs.Empty); }
    }

    /// <summary>
    /// The board's temperature probes by number; a probe that reads nothing holds null.
    /// </summary>
    public class VE1015234 : DeviceAbstract, iSensorBoard
    {
        public Dictionary<int, decimal?> Probes { get; } = new Dictionary<int, decimal?>();

        public Dictionary<int, decimal?> GetTemperatures(Dictionary<int, decimal?> temperatures)
        {
            lock (Probes)
                foreach (var probe in Probes)
                    temperatures[probe.Key] = probe.Value;
            return temperatures;
        }
    }

    /// <summary>
    /// A badge held to the reader raises BadgeScanned with its number.
    /// </summary>
    public class PcProxPlus : DeviceAbstract, iRfidReader
    {
        public event EventHandler<string> BadgeScanned;

        public void ScanBadge(string badgeNumber)
        {
            BadgeScanned?.Invoke(this, badgeNumber);
        }
    }
}
