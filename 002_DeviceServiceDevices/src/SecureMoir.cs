/*
 * Reads card swipes from a single USB HID magnetic stripe reader and raises them as events. The
 * constructor opens the first matching device, and Start hooks plug events and queues the first
 * asynchronous report read. Each report lands in OnReport, which walks a variable-length layout
 * using flag bits from the header bytes and a running offset. OnReport then raises CardRead with
 * hex-encoded encrypted tracks or raises CardReadError, and re-queues itself so reading continues.
 * Stop closes the device; plug events and the connection state decide whether reads resume.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HidLibrary;
using NLog;

namespace DeviceService.Devices
{
    /// <summary>
    /// Exposes both the reader interface (card events) and the general device interface (identity
    /// and status queries) on one HID handle.
    /// </summary>
    public class SecureMoir : iMagneticStripeReader, iDevice
    {
        /// <summary>
        /// Raised from OnReport on the library's read callback, not on the thread that called
        /// Start.
        /// </summary>
        public event EventHandler<CardData> CardRead;
        /// <summary>
        /// Raised with CARD_READ_ERROR when a 0x60 report lacks masked track 2, encrypted track 2
        /// or the key serial number.
        /// </summary>
        public event EventHandler<CardReadErrorTypes> CardReadError;
        protected virtual void OnMagstripeScanned(CardData cardData)
        {
            CardRead?.Invoke(this, cardData);
        }

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set only in the constructor, so a constructed instance always holds an opened device.
        /// </summary>
        private HidDevice device;

        private const string deviceName = "IDTech SecureMoir";

        private string serialNumber = string.Empty;

        /// <summary>
        /// Keyed by hex text of report byte 3; OnReport looks entries up but does not use the
        /// result in CardData.
        /// </summary>
        public readonly Dictionary<string, string> CardEncodeType = new Dictionary<string, string>()
        {
            {"80", "ISO 7813/ISO 4909/ABA format"},
            {"81", "AAMVA format"},
            {"83", "Other"},
            {"84", "Raw; un-decoded format.All tracks are encrypted and no masked data are sent.  No track indicator ‘01’, ‘02’ or ‘03’ in front of each track." },
            {"85", "JIS II Only supported in some products."},
            {"86", "JIS I Only supported in some products."},
            {"87", "JIS II SecureKey and Secure MIR."},
            {"91", "Contactless Visa (Kernel 1)"},
            {"92", "Contactless MasterCard"},
            {"93", "Contactless Visa(Kernel 3)"},
            {"94", "Contactless American Express"},
            {"95", "Contactless JCB"},
            {"96", "Contactless Discover"},
            {"97", "Contactless UnionPay"},
            {"90", "Contactless Others"},
            {"C0", "Manual entry enhanced mode(similar to ABA track 2)."}
        };

        public SecureMoir()
        {
            try
            {
                // Filters by the vendor and product id pair; ToList materializes the result so
                // Count and FirstOrDefault see the same list.
                var devices = HidDevices.Enumerate(0xACD, 0x2510).ToList();
                if (devices.Any())
                {
                    if (devices.Count > 1)
                    {
                        logger.Warn("Multiple IDTech SecureMoirs detected, Selecting the first available device from the list");
                    }

                    // When several readers are attached, the first in enumeration order wins and
                    // the others stay unopened.
                    device = devices.FirstOrDefault();
                    device.OpenDevice();
                    logger.Info("IDTech SecureMoir detected as USB Input Device, awaiting Start");
                }
                else
                {
                    // Raised inside the try so the catch below logs it before it reaches the
                    // caller.
                    throw new Exception("No available IDTech SecureMoir detected, please connect reader");
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "An unhandled exception has occurred while attempting to setup IDTech SecureMoir");
                // Rethrows, so construction fails and callers never receive an instance without a
                // device.
                throw;
            }
        }

        /// <summary>
        /// Must be called after construction; nothing is read until ReadReport is first queued
        /// here. If the device is not connected, only an error is logged and no event is ever
        /// raised.
        /// </summary>
        public void Start()
        {
            if (device != null)
            {
                if (device.IsConnected)
                {
                    device.Inserted += DeviceAttachedHandler;
                    device.Removed += DeviceRemovedHandler;
                    // Enables the library's polling so Inserted and Removed fire on plug changes.
                    device.MonitorDeviceEvents = true;

                    // Queues one asynchronous read; OnReport re-queues itself to keep a continuous
                    // chain.
                    device.ReadReport(OnReport);
                }
                else
                {
                    logger.Error("SecureMOIR Magnetic Stripe Reader is not connected, please connect and restart or choose a different reader");
                }
            }
        }

        /// <summary>
        /// Closes the handle; handlers attached in Start stay subscribed.
        /// </summary>
        public void Stop()
        {
            if (device != null)
            {
                device.CloseDevice();
            }
        }

        private void OnReport(HidReport report)
        {
            // Returning here breaks the read chain; DeviceAttachedHandler restarts it when the
            // device comes back.
            if (!device.IsConnected)
            {
                return;
            }

            // Only reports whose first byte is 0x60 are parsed; any other report is ignored but
            // still re-queues the read below.
            if (report.Data[0] == 0x60)
            {
                // Formats as lowercase hex without padding, so 0x80 becomes "80" and 0x05 becomes
                // "5".
                var stantardType = report.Data[3].ToString("x");
                var stantardString = string.Empty;
                // On a miss TryGetValue sets stantardString to null.
                CardEncodeType.TryGetValue(stantardType, out stantardString);
                byte byte_4 = report.Data[4];
                bool bitTrackData = IsBitSet(byte_4, 0);
                bool bitSlot1Data = IsBitSet(byte_4, 1);
                bool bitSlot2Data = IsBitSet(byte_4, 2);
                bool bitSlot3Data = IsBitSet(byte_4, 3);
                bool bitTrack1 = IsBitSet(byte_4, 4);
                bool bitTrack2 = IsBitSet(byte_4, 5);
                bool bitTrack3 = IsBitSet(byte_4, 6);
                // Byte 4 holds presence flags and bytes 5 to 7 hold the three track lengths; these
                // lengths size both the masked blocks and the padded encrypted blocks below.
                byte track1Length = report.Data[5];
                byte track2Length = report.Data[6];
                byte track3Length = report.Data[7];

                byte byte_8 = report.Data[8];
                bool bitIsMagTrack1 = IsBitSet(byte_8, 0);
                bool bitIsMagTrack2 = IsBitSet(byte_8, 1);
                bool bitIsMagTrack3 = IsBitSet(byte_8, 2);
                bool bitIsMvTrack1 = IsBitSet(byte_8, 3);
                bool bitIsMvTrack2 = IsBitSet(byte_8, 4);
                bool bitIsMvTrack3 = IsBitSet(byte_8, 5);
                bool bitIsAesTrack1 = IsBitSet(byte_8, 6);
                bool bitIsAesTrack2 = IsBitSet(byte_8, 7);


                byte byte_9 = report.Data[9];
                bool bitIsEncryptedTrack1 = IsBitSet(byte_9, 0);
                bool bitIsEncryptedTrack2 = IsBitSet(byte_9, 1);
                bool bitIsEncryptedTrack3 = IsBitSet(byte_9, 2);
                bool bitIsRsa1k = IsBitSet(byte_9, 3);
                bool bitIsRsa2k = IsBitSet(byte_9, 4);
                bool bitIsConcatenation = IsBitSet(byte_9, 5);
                bool bitIsXzTrack1 = IsBitSet(byte_9, 6);
                bool bitIsKeySerialNumber = IsBitSet(byte_9, 7);

                // Variable fields begin at offset 10, and every block moves index forward in this
                // fixed order, so each offset depends on all blocks before it.
                int index = 10;
                byte sat1Length = 0;
                bool isSat1 = false;

                byte[] SAT1 = null;

                if (bitTrack3)
                {
                    sat1Length = report.Data[index];
                    ++index;
                    // The first byte after index is the block length, read before this slice; Skip
                    // and Take stop early rather than throw if the report is shorter.
                    SAT1 = report.Data.Skip(index).Take(sat1Length).ToArray();
                    bool sat1AESGCM = IsBitSet(SAT1[1], 0);
                    bool sat1GZIP = IsBitSet(SAT1[1], 1);
                    bool[] sat1Encoding = { IsBitSet(SAT1[1], 4), IsBitSet(SAT1[1], 3), IsBitSet(SAT1[1], 2) };
                    // Packs three flag bits into the low bits of a byte; the result is not used
                    // further.
                    byte sat1EncodingCat = ConvertBoolArrayToByte(sat1Encoding);
                    isSat1 = IsBitSet(SAT1[1], 5);
                    index += sat1Length;
                }

                byte[] track1 = null;
                var track1Masked = string.Empty;
                if (bitIsMagTrack1)
                {
                    // Masked tracks are taken as ASCII text of exactly the length from the header.
                    track1 = report.Data.Skip(index).Take(track1Length).ToArray();
                    track1Masked = Encoding.ASCII.GetString(track1);

                    index += track1Length;
                }

                byte[] track2 = null;
                var track2Masked = string.Empty;
                if (bitIsMagTrack2)
                {
                    track2 = report.Data.Skip(index).Take(track2Length).ToArray();
                    track2Masked = Encoding.ASCII.GetString(track2);

                    index += track2Length;
                }

                byte[] track3 = null;
                var track3Masked = string.Empty;
                if (bitIsMagTrack3)
                {
                    track3 = report.Data.Skip(index).Take(track3Length).ToArray();
                    var trackMasked3 = Encoding.ASCII.GetString(track3);

                    index += track3Length;
                }

                // Encrypted block size is 8 unless the byte 8 flag bit 4 selects 16.
                var aesBlockSize = 8;
                if (bitIsMvTrack2)
                {
                    aesBlockSize = 16;
                }

                //TRACK 1
                byte[] track1RawData = null;
                if (bitIsEncryptedTrack1)
                {
                    // Rounds the track length up to a whole number of blocks, e.g. length 37 with
                    // block 8 gives ceil(4.625)×8 = 40 bytes, with block 16 gives 48.
                    int newLen = (int)(Math.Ceiling((double)track1Length / aesBlockSize) * aesBlockSize);
                    track1RawData = report.Data.Skip(index).Take(newLen).ToArray();
                    var track1Raw = Encoding.ASCII.GetString(track1RawData);
                    index += newLen;
                }

                //TRACK 2
                byte[] track2RawData = null;
                if (bitIsEncryptedTrack2)
                {
                    int newLen = (int)(Math.Ceiling((double)track2Length / aesBlockSize) * aesBlockSize);
                    track2RawData = report.Data.Skip(index).Take(newLen).ToArray();
                    var track2Raw = Encoding.ASCII.GetString(track2RawData);
                    index += newLen;
                }

                //TRACK 3
                byte[] track3RawData = null;
                if (bitIsEncryptedTrack3)
                {
                    int newLen = (int)(Math.Ceiling((double)track3Length / aesBlockSize) * aesBlockSize);
                    track3RawData = report.Data.Skip(index).Take(newLen).ToArray();
                    var track3Raw = Encoding.ASCII.GetString(track3RawData);
                    index += newLen;
                }

                // Each of these flags, when set, skips a fixed 20-byte block, and the two after
                // them skip 10 bytes each; only the key serial block is kept.
                if (bitIsRsa1k)
                {
                    var trackMicr = report.Data.Skip(index).Take(20).ToArray();
                    index += 20;
                }

                if (bitIsRsa2k)
                {
                    var trackMicr1 = report.Data.Skip(index).Take(20).ToArray();
                    index += 20;
                }

                if (bitIsConcatenation)
                {
                    var trackMicr2 = report.Data.Skip(index).Take(20).ToArray();
                    index += 20;
                }

                if (bitIsAesTrack2)
                {
                    var aesIv = report.Data.Skip(index).Take(10).ToArray();
                    index += 10;
                }

                byte[] magSN = null;
                if (bitIsKeySerialNumber)
                {
                    magSN = report.Data.Skip(index).Take(10).ToArray();
                    index += 10;
                }

                ushort sat1TLVLen = 0;
                if (isSat1)
                {
                    // Takes the TLV length as a big-endian 16-bit value from report bytes 1 and 2,
                    // e.g. 0x01 and 0x2C give 300.
                    sat1TLVLen = (ushort)(report.Data[1] << 8 | report.Data[2]);
                    ++index;
                    var sat1TLV = report.Data.Skip(index).Take(sat1TLVLen).ToArray();
                    index += sat1TLVLen;

                    var reserved = report.Data.Skip(index).Take(10).ToArray();
                }

                // Encrypted track 1 is optional and becomes an empty string when absent; the other
                // three values are required.
                if (!string.IsNullOrEmpty(track2Masked) && track2RawData != null && magSN != null)
                {
                    //Pass encrypted
                    var cardData = new CardData
                    {
                        KeySerialNumber = BitConverter.ToString(magSN).Replace("-", string.Empty),
                        Track1 = track1RawData != null ? BitConverter.ToString(track1RawData).Replace("-", string.Empty) : string.Empty,
                        Track1Masked = track1Masked,
                        Track2 = BitConverter.ToString(track2RawData).Replace("-", string.Empty),
                        Track2Masked = track2Masked
                    };

                    OnMagstripeScanned(cardData);
                }
                else
                {
                    logger.Error("An error occurred reading CardData from SecureMOIR");
                    CardReadError?.Invoke(this, CardReadErrorTypes.CARD_READ_ERROR);
                }
            }
            // Queues the next read after every connected report, whether a card was emitted or
            // not.
            device.ReadReport(OnReport);
        }

        /// <summary>
        /// Tests one bit counted from the least significant, e.g. b = 0x22 and pos = 5 gives 0x20,
        /// so true.
        /// </summary>
        private bool IsBitSet(byte b, int pos)
        {
            return (b & (1 << pos)) != 0;
        }

        /// <summary>
        /// Places the array at the low end of the byte with its first element as the highest of
        /// those bits, e.g. {true, false, true} sets bits 2 and 0, giving 5.
        /// </summary>
        private byte ConvertBoolArrayToByte(bool[] source)
        {
            byte result = 0;
            // For three flags the starting index is 5, so the shifts run 2, 1, 0; an array longer
            // than eight would produce negative shifts.
            var index = 8 - source.Length;
            foreach (var b in source)
            {
                if (b)
                {
                    result |= (byte)(1 << (7 - index));
                }
                index++;
            }

            return result;
        }

        private void DeviceAttachedHandler()
        {
            logger.Info("Device attached.");
            // Restarts the read chain that OnReport drops while the device is disconnected.
            device.ReadReport(OnReport);
        }

        private static void DeviceRemovedHandler()
        {
            logger.Info("Device removed.");
        }

        public string GetManufacturer()
        {
            return "Idtech";
        }

        public string GetSerialNumber()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns the field, which holds an empty string unless assigned elsewhere.
        /// </summary>
        public string GetMfgSerialNumber()
        {
            return serialNumber;
        }

        /// <summary>
        /// Reflects the live connection state, so it turns false after unplugging even though the
        /// instance still holds the device.
        /// </summary>
        public bool Status()
        {
            return device != null && device.IsConnected;
        }
    }
}
