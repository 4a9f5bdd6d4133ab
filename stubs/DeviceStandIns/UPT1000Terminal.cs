// Stand-in for the UPT1000 payment terminal itself: the device at the far end of its serial line
// (UPT1000.Line). It reads each command frame the kiosk writes, checks its LRC (NAK when wrong), acts on
// it and writes the answer frames in the formats the kiosk's commands parse: the block frames of the
// Swipe and Adaria commands (02 02 03 .. 03 LRC, answered with an ACK and 02 03 02 .. 03 LRC) and the
// GlobalConnect frames (02 command data 03 LRC). A card is put in its reader, and the unsolicited session
// frames (card presented, heartbeat) are sent, when the caller says so.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using CreditHandler.Commands.GlobalConnectCastles;
using DeviceService.Helpers;

namespace DeviceService.Devices
{
    /// <summary>
    /// A card in the terminal's reader. A stored value card's number is passed to the kiosk, a credit
    /// card's is not; a sale is approved while the card's funds cover it.
    /// </summary>
    public class TerminalCard
    {
        public string Number { get; set; }
        public string Brand { get; set; }
        public decimal Funds { get; set; }
        public bool StoredValue { get; set; }
    }

    public class UPT1000Terminal
    {
        private readonly SerialLine line;
        private readonly object sync = new object();
        private TerminalCard card;
        private bool globalConnect;
        private int stan;

        /// <summary>GlobalConnect settings by type byte (GctSetting values), as ASCII text.</summary>
        public Dictionary<byte, string> Settings { get; } = new Dictionary<byte, string>
        {
            { (byte)GctSetting.SERIALNUMBER, "CTS10042" },
            { (byte)GctSetting.OFFLINECC, "0" },
            { (byte)GctSetting.RETRYINTERVAL, "60" },
            { (byte)GctSetting.MAXRETRIES, "3" },
            { (byte)GctSetting.PIGGYBACKRETRIES, "3" },
        };
        public string SerialNumber { get => Settings[(byte)GctSetting.SERIALNUMBER]; set => Settings[(byte)GctSetting.SERIALNUMBER] = value; }
        /// <summary>Firmware that reports its version (tag DF02) with the serial number; null reports none.</summary>
        public string SoftwareVersion { get; set; }
        /// <summary>Not connected to the payment host (the ACI).</summary>
        public bool Offline { get; set; }
        public int MaxVends { get; set; } = 5;
        public decimal MaxAmount { get; set; } = 25m;
        public int PendingTransactions { get; set; }
        public int CellularReception { get; set; }
        public string IpAddress { get; set; } = string.Empty;
        public TimeSpan CardTimeout { get; set; } = TimeSpan.FromSeconds(25);
        public string LoyaltyBarcode { get; private set; }
        public int Reboots { get; private set; }

        public UPT1000Terminal(SerialLine line)
        {
            this.line = line;
            new Thread(Run) { IsBackground = true, Name = "UPT1000 terminal" }.Start();
        }

        /// <summary>
        /// Puts a card in the reader; a sale waiting for a card takes it.
        /// </summary>
        public void PresentCard(TerminalCard card)
        {
            lock (sync)
            {
                this.card = card;
                Monitor.PulseAll(sync);
            }
        }

        /// <summary>
        /// Tells the kiosk that the card in the reader was presented, in the format it last spoke.
        /// </summary>
        public void SendCardPresented()
        {
            lock (sync)
                Send(globalConnect
                    ? Gc('1', Field(card != null && card.StoredValue ? card.Number : string.Empty))
                    : Block(0xA5, new byte[0]));
        }

        public void SendHeartbeat()
        {
            lock (sync)
                Send(globalConnect
                    ? Gc('5', Record('1', Offline ? "0" : "1").Concat(Record('2', PendingTransactions.ToString()))
                        .Concat(Record('3', CellularReception.ToString())).Concat(Record('4', IpAddress)))
                    : Block(0xA7, Status()));
        }

        private void Run()
        {
            while (true)
            {
                var frame = line.ReadChunk(Timeout.Infinite);
                // A lone byte is the kiosk's ACK of an answer.
                if (frame.Length > 1)
                    Answer(frame);
            }
        }

        private void Answer(byte[] frame)
        {
            var block = frame.Length > 13 && frame[1] == 0x02 && frame[2] == 0x03;
            var lrc = SerialCommand.CalculateLRC(frame.Skip(block ? 1 : 0).Take(frame.Length - (block ? 2 : 1)).ToArray());
            if (frame[0] != 0x02 || frame[frame.Length - 2] != 0x03 || lrc != frame[frame.Length - 1])
            {
                Send(new[] { SerialCommand.NAK });
                return;
            }
            lock (sync)
                globalConnect = !block;
            if (block)
                AnswerBlock(frame);
            else
                AnswerGlobalConnect(frame[1], frame.Skip(2).Take(frame.Length - 4).ToArray());
        }

        private void AnswerBlock(byte[] frame)
        {
            // Loyalty barcode, BCD packed after its count byte: kept before the ACK the command waits for.
            if (frame[7] == 0xA6)
                LoyaltyBarcode = Convert.ToHexString(frame, 15, frame.Length - 17);
            Send(new[] { SerialCommand.ACK });
            switch (frame[7])
            {
                case 0x02:
                    // Information request: status (tags DF79..DF7B) or serial number and version (DF02).
                    if (frame[12] == 0xDF && frame[13] == 0x79)
                        Send(Block(0x02, Status()));
                    else
                        Send(Block(0x02, Tlv(0x9F, 0x1E, Ascii(SerialNumber.PadLeft(16, '0')))
                            .Concat(SoftwareVersion == null ? new byte[0] : Tlv(0xDF, 0x02, Ascii(SoftwareVersion))).ToArray()));
                    break;
                case 0x00:
                    Reboot();
                    Send(Block(0x00, new byte[0]));
                    break;
                case 0xD2:
                    // Amount in six BCD bytes of dollars and cents after the 9F02 tag.
                    var amount = decimal.Parse(Convert.ToHexString(frame, 15, 6)) / 100m;
                    var taken = TakeCard(amount);
                    if (taken == null)
                        // Cancelled: 0x01 no card came in time, 0x02 the sale cleared the reader.
                        Send(Block(0xDA, Tlv(0xDF, 0x31, new byte[] { (byte)(amount > 0 ? 0x01 : 0x02) })));
                    else
                        Send(Block(0xD2, Tlv(0xDF, 0x31, new byte[] { (byte)(Debit(taken, amount) ? 0x05 : 0x02) })
                            .Concat(Tlv(0x9F, 0x41, Ascii((++stan).ToString("D6"))))
                            .Concat(Tlv(0x9F, 0x12, Ascii(taken.Brand)))
                            .Concat(Tlv(0xDF, 0x32, Ascii(taken.Number.Substring(taken.Number.Length - 4)))).ToArray()));
                    break;
            }
        }

        private void AnswerGlobalConnect(byte command, byte[] data)
        {
            if (command == (byte)'6')
                Send(Gc('1', Field(SerialNumber)));
            else if (command == (byte)'7')
            {
                Reboot();
                Send(Gc('1'));
            }
            else if (command == (byte)GCCastlesCommandByte.GET)
                Send(Gc('1', (data.Length > 0 ? data.Take(1) : Settings.Keys.ToList())
                    .SelectMany(type => Record((char)type, Settings.TryGetValue(type, out var value) ? value : string.Empty))));
            else if (command == (byte)GCCastlesCommandByte.SET)
            {
                // A setting sent without a value is set to 0.
                Settings[data[0]] = data.Length > 3 ? Encoding.ASCII.GetString(data, 3, data.Length - 3) : "0";
                Send(Gc('1'));
            }
            else if (command == (byte)GCCastlesCommandByte.SALE)
            {
                // Amount in cents as ASCII digits after a two-digit length; a clear sends 00 00.
                var amount = data[0] == 0 ? 0m : int.Parse(Encoding.ASCII.GetString(data, 2, data.Length - 2)) / 100m;
                var taken = TakeCard(amount);
                var id = (++stan).ToString("D6");
                if (taken == null)
                    Send(Gc('3'));
                else if (Offline && Settings[(byte)GctSetting.OFFLINECC] == "1")
                {
                    // Stored to be sent when the host is reached again.
                    PendingTransactions++;
                    Send(Gc('4', Field(id)));
                }
                else if (Debit(taken, amount))
                    Send(Gc('1', Field(id)));
                else
                    Send(Gc('2', Ascii("1")));
            }
            else
                Send(Gc('9'));
        }

        /// <summary>
        /// A sale waits up to CardTimeout for a card and takes it from the reader; a clear (0) takes it at once.
        /// </summary>
        private TerminalCard TakeCard(decimal amount)
        {
            lock (sync)
            {
                var until = DateTime.UtcNow + CardTimeout;
                while (amount > 0 && card == null && DateTime.UtcNow < until)
                    Monitor.Wait(sync, Math.Max(0, (int)(until - DateTime.UtcNow).TotalMilliseconds));
                var taken = card;
                card = null;
                return taken;
            }
        }

        private static bool Debit(TerminalCard card, decimal amount)
        {
            if (card.Funds < amount)
                return false;
            card.Funds -= amount;
            return true;
        }

        private void Reboot()
        {
            lock (sync)
                card = null;
            Reboots++;
        }

        private byte[] Status()
        {
            return Tlv(0xDF, 0x79, new byte[] { (byte)(Offline ? 0x01 : 0x00) })
                .Concat(Tlv(0xDF, 0x7A, Convert.FromHexString(MaxVends.ToString("D2"))))
                .Concat(Tlv(0xDF, 0x7B, Convert.FromHexString(((long)(MaxAmount * 100)).ToString("D12")))).ToArray();
        }

        private void Send(byte[] bytes)
        {
            line.Write(bytes, 0, bytes.Length);
        }

        private static byte[] Block(byte command, byte[] tlv)
        {
            var body = new byte[] { 0x03, 0x02, 0x00, 0x00, (byte)(6 + tlv.Length), 0x01, command, 0x00, 0x00, 0x00, (byte)tlv.Length }
                .Concat(tlv).Append((byte)0x03).ToArray();
            return new byte[] { 0x02 }.Concat(body).Append(SerialCommand.CalculateLRC(body)).ToArray();
        }

        private static byte[] Gc(char result, IEnumerable<byte> data = null)
        {
            var frame = new byte[] { 0x02, (byte)result }.Concat(data ?? new byte[0]).Append((byte)0x03).ToArray();
            return frame.Append(SerialCommand.CalculateLRC(frame)).ToArray();
        }

        private static byte[] Tlv(byte tag1, byte tag2, byte[] value)
        {
            return new byte[] { tag1, tag2, (byte)value.Length }.Concat(value).ToArray();
        }

        private static byte[] Field(string value)
        {
            return Ascii(value.Length.ToString("D2") + value);
        }

        private static IEnumerable<byte> Record(char type, string value)
        {
            return new[] { (byte)type }.Concat(Field(value));
        }

        private static byte[] Ascii(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }
    }
}
