// Stand-ins for the swipe readers IngenicoUC285, Dynascan and HeartlandE3 (serial/USB devices). They
// are built into Backend because they implement its iMagneticStripeReader. A swipe hands the raw
// track text ("%B...?;...?") to Swipe: readable tracks raise CardRead, others CardReadError. As a
// secure reader does, they mask payment cards (numbers that pass the Luhn check) and hand closed-loop
// cards on as read. Every stand-in reader reports the serial number 00000001.
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace DeviceService.Devices
{
    public abstract class StandInSwipeReader : DeviceAbstract, iMagneticStripeReader
    {
        public event EventHandler<CardData> CardRead;
        public event EventHandler<CardReadErrorTypes> CardReadError;
        private static readonly Regex tracks = new Regex(@"^(%(?<t1>B\d{12,19}\^[^?]*)\?)?(;(?<t2>\d{12,19}=\d*)\?)?$");
        private readonly string manufacturer;
        private const string serialNumber = "00000001";

        protected StandInSwipeReader(string manufacturer)
        {
            this.manufacturer = manufacturer;
        }

        public void Swipe(string raw)
        {
            var match = tracks.Match(raw ?? string.Empty);
            if (!match.Success || !match.Groups["t2"].Success)
            {
                CardReadError?.Invoke(this, CardReadErrorTypes.CARD_READ_ERROR);
                return;
            }
            string track1 = match.Groups["t1"].Value, track2 = match.Groups["t2"].Value;
            bool payment = IsPaymentCard(track2.Substring(0, track2.IndexOf('=')));
            CardRead?.Invoke(this, new CardData
            {
                Track1 = track1,
                Track1Masked = track1.Length > 0 ? "%" + (payment ? Mask(track1, 1) : track1) + "?" : string.Empty,
                Track2 = track2,
                Track2Masked = ";" + (payment ? Mask(track2, 0) : track2) + "?",
                Track3 = string.Empty,
                Track3Masked = string.Empty
            });
        }

        /// <summary>
        /// Keeps the first six and last four digits of the card number from start on.
        /// </summary>
        private static string Mask(string track, int start)
        {
            var length = track.Skip(start).TakeWhile(char.IsDigit).Count();
            return new string(track.Select((c, i) => i >= start + 6 && i < start + length - 4 ? '*' : c).ToArray());
        }

        /// <summary>
        /// A payment card's number passes the Luhn check.
        /// </summary>
        public static bool IsPaymentCard(string number)
        {
            return number.Reverse().Select((c, i) => (c - '0') * (i % 2 == 1 ? 2 : 1)).Sum(d => d > 9 ? d - 9 : d) % 10 == 0;
        }

        public string GetSerialNumber() { return serialNumber; }
        public string GetMfgSerialNumber() { return serialNumber; }
        public string GetManufacturer() { return manufacturer; }
    }

    public class IngenicoUC285 : StandInSwipeReader
    {
        public string CardSwipeText { get; set; }
        public string CheckoutText { get; set; }
        public int Reboots { get; private set; }
        /// <summary>
        /// Set by the device-tests screen while it has focus.
        /// </summary>
        public bool MsrFallbackEnabled { get; set; }

        public IngenicoUC285() : base("Ingenico") { }

        public void RebootTerminal()
        {
            Reboots++;
        }
    }

    public class Dynascan : StandInSwipeReader
    {
        public Dynascan() : base("Magtek") { }
    }

    public class HeartlandE3 : StandInSwipeReader
    {
        public HeartlandE3() : base("Magtek") { }
    }
}
