/*
 * Serial commands for a card payment terminal: each class fills the inherited command bytes in its
 * constructor and then receives the device's reply in pieces through SetResponse. Each reply
 * handler first expects a one-byte acknowledgement. It then appends later chunks to the inherited
 * response buffer until the buffer reaches a length it can parse, and calls Complete. The status
 * and serial-number queries send fixed frames. The sale command builds its frame from the amount,
 * the current time and the quantity, appends a check byte, and reports the outcome through a
 * CastlesSale object.
 */
using DeviceService.Helpers;
using NLog;
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace DeviceService.Devices
{
    /// <summary>
    /// Outcome codes stored in CastlesSale.TransactionResult by SaleTransactionCommand; ERROR is
    /// also set when the amount is not positive or the terminal does not acknowledge the command.
    /// </summary>
    public enum CastlesSaleTransactionResult
    {
        SUCCESS = 1,
        DECLINED = 2,
        CANCELLED = 3,
        TIMEOUT = 4,
        ERROR = 99
    }

    /// <summary>
    /// Result of one sale, filled by SaleTransactionCommand: TransactionData holds the printed
    /// outgoing frame, while Stan, CardBrand and CardNumber are decoded as ASCII from the reply.
    /// </summary>
    public class CastlesSale
    {
        public CastlesSaleTransactionResult TransactionResult { get; set; }
        public string TransactionData { get; set; }
        public string CardBrand { get; set; }
        public string Stan { get; set; }
        /// <summary>
        /// Only four ASCII bytes are read from the reply into this property.
        /// </summary>
        public string CardNumber { get; set; }
    }

    public class GetStatusCommand : SerialCommand, iSerialCommand
    {
        /// <summary>
        /// Stays false unless an 18-byte reply arrives with a zero at index 15.
        /// </summary>
        public bool IsAciConnected { get; set; }

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private bool responseMode = false;          // Have we had an ACK yet?

        public GetStatusCommand()
        {
            timeout = 10000;        // this should fail fast
            // Fixed frame sent unchanged on every run; no part of it is computed at run time.
            command = new byte[] {
                0x02, 0x02, 0x03, 0x00, 0x00, 0x09, 0x01, 0x02, 0x03, 0x00, 0x00, 0x03, 0xDF, 0x79, 0x00, 0x03, 0xAE
            };
        }

        /// <summary>
        /// Until an acknowledgement is seen, a one-byte chunk is judged as ACK or not. Any other
        /// chunk is appended to the buffer, and the reply is parsed only when the buffer holds
        /// exactly 18 bytes.
        /// </summary>
        public override void SetResponse(byte[] response)
        {
            // Can't verify LRC on this message, let's see if the Ack is in there somewhere
            if (!responseMode && response.Length == 1)
            {
                if (response[0] == ACK)
                {
                    responseMode = true;
                }
                else
                {
                    logger.Error("Problem with GetStatusCommand, transmission failed");
                    Complete(false);
                }
                return;
            }
            // The first chunk becomes the buffer, and later chunks are appended, so a reply split
            // across several reads is rebuilt in order.
            if (this.response == null)
            {
                this.response = response;
            }
            else
            {
                this.response = this.response.Concat(response).ToArray();
            }
            if (this.response.Length == 18)
            {
                // 15 is the result code. If 0 then there is an ACI accessory connected
                if (this.response[15] == 0x00) {
                    IsAciConnected = true;
                }
                Complete(true);
                return;
            }
        }
    }

    public class GetSerialNumberCommand : SerialCommand, iSerialCommand
    {
        public string SerialNumber { get; set; }

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private bool responseMode = false;          // Have we had an ACK yet?

        /// <summary>
        /// No timeout is assigned here, so the inherited timeout value applies.
        /// </summary>
        public GetSerialNumberCommand()
        {
            command = new byte[] {
                0x02, 0x02, 0x03, 0x00, 0x00, 0x09, 0x01, 0x02, 0x00, 0x00, 0x00, 0x03, 0xDF, 0x02, 0x00, 0x03, 0xD6
            };
        }

        public override void SetResponse(byte[] response)
        {
            // Can't verify LRC on this message, let's see if the Ack is in there somewhere
            if (!responseMode && response.Length == 1)
            {
                if (response[0] == ACK)
                {
                    responseMode = true;
                }
                else
                {
                    logger.Error("Problem with GetSerialNumberCommand, transmission failed");
                    Complete(false);
                }
                return;
            }
            if (this.response == null)
            {
                this.response = response;
            }
            else
            {
                this.response = this.response.Concat(response).ToArray();
            }
            // The serial number is the 16 bytes at indices 15 to 30 of a 41-byte reply, read as
            // ASCII.
            if (this.response.Length == 41)
            {
                SerialNumber = Encoding.ASCII.GetString(this.response.Skip(15).Take(16).ToArray());
                Complete(true);
                return;
            }
        }
    }

    public class SaleTransactionCommand : SerialCommand, iSerialCommand
    {
        public CastlesSale Result { get; set; }

        private decimal amount;
        private int quantity;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private bool responseMode = false;          // Have we had an ACK yet?

        /// <summary>
        /// The frame is built only for a positive amount. Otherwise command is not assigned here,
        /// and the result is marked ERROR.
        /// </summary>
        public SaleTransactionCommand(decimal amount, int quantity)
        {
            timeout = 180000;   // This should wait for a while
            this.amount = amount;
            this.quantity = quantity;
            Result = new CastlesSale();
            byte[] amt = new byte[] { 0, 0 };
            int qty = Int32.Parse(quantity.ToString(), System.Globalization.NumberStyles.HexNumber);
            // The decimal digits of quantity are parsed as hex, which gives one BCD byte: a
            // quantity of 12 becomes 0x12.
            byte[] q = new byte[] { (byte)Int32.Parse(quantity.ToString(), System.Globalization.NumberStyles.HexNumber) };
            if (amount > Decimal.Zero) {
                // The amount is packed the same way as six BCD bytes, whole units then cents. For
                // example, 12.34 becomes 0x00 0x00 0x00 0x00 0x12 0x34, filling the whole six-byte
                // amount field.
                String[] amt_ = amount.ToString("F2", CultureInfo.InvariantCulture).Split(new char[] { '.' });
                // The digits are joined without the point and left-padded to twelve characters,
                // and each pair is then parsed as one hex byte; 12.34 gives "000000001234".
                String bcd = (amt_[0] + amt_[1]).PadLeft(12, '0');
                amt = Enumerable.Range(0, 6).Select(i => Convert.ToByte(bcd.Substring(i * 2, 2), 16)).ToArray();
                // The date and time bytes are BCD too. For example, month 12 is sent as 0x12.
                byte[] tnew = new byte[] { Convert.ToByte((System.DateTime.UtcNow.Year % 100).ToString(), 16), Convert.ToByte(System.DateTime.Now.Month.ToString(), 16), Convert.ToByte(System.DateTime.Now.Day.ToString(), 16) };
                // The time uses the same packing: 9:45:07 becomes 0x09 0x45 0x07.
                byte[] tim = new byte[] { Convert.ToByte(System.DateTime.Now.Hour.ToString(), 16), Convert.ToByte(System.DateTime.Now.Minute.ToString(), 16), Convert.ToByte(System.DateTime.Now.Second.ToString(), 16) };
                byte[] temp = new byte[] { 0x02, 0x02, 0x03, 0x00, 0x00, 0x1E, 0x01, 0xD2, 0x00, 0x00, 0x00, 0x18, 0x9F, 0x02, 0x06 };
                // After the header, fields are appended in a fixed order: amount, date, time and
                // quantity, each behind its own prefix bytes, followed by a closing 0x03.
                temp = temp.Concat(amt).ToArray();
                temp = temp.Concat(new byte[] { 0x9A, 0x03 }.Concat(tnew).ToArray()).ToArray();
                temp = temp.Concat(new byte[] { 0x9F, 0x21, 0x03 }.Concat(tim).ToArray()).ToArray();
                temp = temp.Concat(new byte[] { 0xDF, 0x48, 0x01 }.Concat(q).ToArray()).ToArray();
                temp = temp.Concat(new byte[] { 0x03 }).ToArray();
                // The check byte covers every byte except the first, including the closing 0x03,
                // and is appended as the last byte of the frame.
                byte[] tlrc = new byte[] { CalculateLRC(temp.Skip(1).Take(temp.Length - 1).ToArray()) };
                command = temp.Concat(tlrc).ToArray();
                // The printed frame is kept in TransactionData and logged before anything is sent.
                Result.TransactionData = SerialCommandRunner.PrintByteArray(command);
                logger.Info(Result.TransactionData);
            }
            else {
                Result.TransactionResult = CastlesSaleTransactionResult.ERROR;
            }
        }

        /// <summary>
        /// Acknowledgement handling matches the other commands, but a rejection also sets the
        /// result to ERROR. A buffer of 39 bytes or more is read as a finished sale, and an 18-byte
        /// buffer with 0xDA at index 7 is read as a cancellation.
        /// </summary>
        public void SetResponse(byte[] response)
        {
            // Just got an ACK
            if (!responseMode && response.Length == 1)
            {
                if (response[0] == ACK)
                {
                    logger.Info($"UPT1000 has accepted the SaleTransactionCommand");
                    responseMode = true;
                }
                else
                {
                    logger.Error("Problem with SaleTransactionCommand, UPT1000 has rejected command, transaction failed");
                    Result.TransactionResult = CastlesSaleTransactionResult.ERROR;
                    Complete(false);
                }
                return;
            }
            if (this.response == null)
            {
                this.response = response;
            }
            else
            {
                this.response = this.response.Concat(response).ToArray();
            }
            if (this.response.Length >= 39)
            {
                // 0x05 at index 15 means success; any other value there is recorded as DECLINED,
                // not ERROR.
                if (this.response[15] == 0x05)
                {
                    // We have a success code
                    logger.Info($"Reports transaction success for amount {amount} qty {quantity}");
                    Result.TransactionResult = CastlesSaleTransactionResult.SUCCESS;
                }
                else
                {
                    logger.Error($"Transaction was declined by provider, transaction failed");
                    Result.TransactionResult = CastlesSaleTransactionResult.DECLINED;
                }
                // The STAN is the six ASCII bytes at indices 19 to 24.
                Result.Stan = Encoding.ASCII.GetString(this.response.Skip(19).Take(6).ToArray());
                // The length byte at index 27 sets where the brand ends and where the card digits
                // start. With a length of 4, the brand is bytes 28 to 31 and the card digits are
                // bytes 35 to 38, the last of 39 bytes.
                int brandlen = this.response[27];
                Result.CardBrand = Encoding.ASCII.GetString(this.response.Skip(28).Take(brandlen).ToArray());
                Result.CardNumber = Encoding.ASCII.GetString(this.response.Skip(31 + brandlen).Take(4).ToArray());
                Complete(true);
            }
            // A TerminateCodeIndicator of 0xDA occurs when the Cancel transaction is received
            if (this.response.Length == 18 && this.response[7] == 0xDA)
            {
                logger.Error($"Cancel transaction received, transaction failed");
                // 15 is the result code, 01 means the transaction timed out
                if (this.response[15] == 0x01)
                {
                    Result.TransactionResult = CastlesSaleTransactionResult.TIMEOUT;
                }
                else
                {
                    Result.TransactionResult = CastlesSaleTransactionResult.CANCELLED;
                }
                // A cancel or timeout still completes with true; the outcome is carried in
                // TransactionResult.
                Complete(true);
            }
        }
    }
}
