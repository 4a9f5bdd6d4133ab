/*
 * Builds a sale request for a card terminal and reads its two-stage reply. The constructor packs
 * the amount, the current date and time and the quantity as BCD bytes into a fixed frame, adds an
 * LRC and keeps the hex text in Result. SetResponse first waits for a one-byte ACK, then collects
 * the later chunks in the inherited response buffer until they form either a result record of at
 * least 39 bytes, read at fixed offsets, or an 18-byte cancel record. Each outcome is written into
 * Result and reported through Complete.
 */
using DeviceService.Helpers;
using NLog;
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace CreditHandler.Commands.Adaria
{
    public class SaleTransactionCommand : SerialCommand, iSerialCommand
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Stays false until a single-byte ACK arrives; from then on every chunk is treated as part
        /// of the final notification.
        /// </summary>
        private bool responseMode = false;
        private decimal amount;
        private int quantity;

        public AdariaSale Result { get; set; }

        public SaleTransactionCommand(decimal amount, int quantity)
        {
            // The longest timeout of the commands in this group, which use 30000 and 60000
            // elsewhere.
            timeout = 120000;

            this.amount = amount;
            this.quantity = quantity;
            this.Result = new AdariaSale();

            var _amount = new byte[2];

            // Reads the decimal digits of the quantity as hex so the byte holds them as BCD, e.g.
            // quantity 12 becomes 0x12.
            var _hex_qty = int.Parse(quantity.ToString(), NumberStyles.HexNumber);
            var _qty = new byte[] { (byte)_hex_qty };

            // With a zero or negative amount no frame is built, command keeps whatever the base
            // class holds, and Result is marked ERROR.
            if (amount > 0)
            {
                // The amount is split at the decimal point and packed as six BCD bytes. 12.50
                // gives "12" and "50", which become 00 00 00 00 12 50.
                var _cents = amount.ToString("F2", CultureInfo.InvariantCulture).Split('.');
                // Padding to 12 hex digits gives exactly six bytes, the count the 0x06 at the end
                // of the fixed prefix announces.
                _amount = Convert.FromHexString((_cents[0] + _cents[1]).PadLeft(12, '0'));

                // Current Date
                var _year = new byte[] { Convert.ToByte((DateTime.UtcNow.Year % 100).ToString(), 16) };
                // Month, day and time are sent as BCD like the amount; December is 0x12.
                var _month = new byte[] { Convert.ToByte(DateTime.Now.Month.ToString(), 16) };
                var _day = new byte[] { Convert.ToByte(DateTime.Now.Day.ToString(), 16) };
                var _hour = new byte[] { Convert.ToByte(DateTime.Now.Hour.ToString(), 16) };
                var _minute = new byte[] { Convert.ToByte(DateTime.Now.Minute.ToString(), 16) };
                var _second = new byte[] { Convert.ToByte(DateTime.Now.Second.ToString(), 16) };

                // Hardcoded Semi-Static Value set
                var Notification = new byte[] { 0x02, 0x02, 0x03, 0x00, 0x00, 0x1E, 0x01, (byte)0xD2, 0x00, 0x00, 0x00, 0x18, (byte)0x9F, 0x02, 0x06 };

                // Build Command
                Notification = Notification.Concat(_amount).ToArray();
                // Each block is a few fixed bytes whose last one gives the count of value bytes
                // that follow: three for the date here, three for the time and one for the
                // quantity below.
                Notification = Notification.Concat(new byte[] { (byte)0x9A, 0x03 }).Concat(_year).Concat(_month).Concat(_day).ToArray();
                Notification = Notification.Concat(new byte[] { (byte)0x9F, 0x21, (byte)0x03 }).Concat(_hour).Concat(_minute).Concat(_second).ToArray();
                Notification = Notification.Concat(new byte[] { (byte)0xDF, (byte)0x48, (byte)0x01 }).Concat(_qty).ToArray();
                // Closing 0x03 goes in before the LRC, so it is covered by the checksum.
                Notification = Notification.Concat(new byte[] { 0x03 }).ToArray();

                // Checksum covers every byte after the leading 0x02, through the closing 0x03.
                var lrcArray = new byte[] { CalculateLRC(Notification.Skip(1).Take(Notification.Length - 1).ToArray()) };

                command = Notification.Concat(lrcArray).ToArray();

                // The hex text of the final frame is kept in Result as well as logged.
                Result.TransactionData = SerialCommandRunner.PrintByteArray(command);
                logger.Info(Result.TransactionData);
            }
            else
            {
                Result.TransactionResult = AdariaTransactionResult.ERROR;
            }
        }

        public override void SetResponse(byte[] response)
        {
            // determine if first response before notify or success, careful to fire this logic only
            // on second interaction with device that is transaction notify
            if (!responseMode && response.Length == 1)
            {
                // Only a one-byte reply received before responseMode is set is judged as ACK or
                // rejection.
                if (response[0] == ACK)
                {
                    logger.Info("UPT1000 has accepted the SaleTransactionCommand");
                    responseMode = true;
                }
                else
                {
                    logger.Error("Problem with SaleTransactionCommand, UPT1000 has rejected command, transaction failed");
                    Result.TransactionResult = AdariaTransactionResult.ERROR;
                    // A one-byte reply other than ACK ends the command as failed, and nothing is
                    // buffered.
                    Complete(false);
                }

                // The ACK byte itself is never added to the buffer, so the offsets below count
                // from the first notification byte.
                return;
            }
            else
            {
                // add response to buffer and get chunks
                if (this.response == null)
                {
                    // Any reply not taken by the ACK check above is buffered, including a first
                    // reply longer than one byte.
                    this.response = response;
                }
                else
                {
                    this.response = this.response.Concat(response).ToArray();
                }
            }

            // Offsets below assume the record layout: status at 15, STAN at 19 to 24, brand length
            // at 27, brand from 28, card digits three bytes after the brand. With a 4-byte brand
            // the card digits sit at 35 to 38, so 39 bytes is the smallest complete record.
            if (this.response.Length >= 39)
            {
                // Status byte 0x05 counts as success; any other value is stored as a decline,
                // while the fields below are read either way.
                if (this.response[15] == 0x05)
                {
                    logger.Info($"Reports transaction success for amount {amount} qty {quantity}");
                    Result.TransactionResult = AdariaTransactionResult.SUCCESS;
                }
                else
                {
                    logger.Error("Transaction was declined by provider, transaction failed");
                    Result.TransactionResult = AdariaTransactionResult.DECLINED;
                }

                var _stanLength = 6;
                Result.Stan = Encoding.ASCII.GetString(this.response.Skip(15 + 4).Take(_stanLength).ToArray());

                // One length byte gives the brand size, so the card number offset moves with it.
                var _cardBrandLength = (int)this.response[15 + 6 + _stanLength];
                Result.CardBrand = Encoding.ASCII.GetString(this.response.Skip(15 + 6 + _stanLength + 1).Take(_cardBrandLength).ToArray());

                var _cardNumberLength = 4;
                Result.CardNumber = Encoding.ASCII.GetString(this.response.Skip(15 + 6 + _stanLength + 1 + _cardBrandLength + 3).Take(_cardNumberLength).ToArray());

                Complete(true);
            }

            // cancel notification from the device
            if (this.response.Length == 18 && this.response[this.response.Length - 11] == 0xDA)
            {
                logger.Error("Cancel transaction received, transaction failed");

                // The byte three from the end, index 15 of the 18, separates a terminal timeout
                // (0x01) from any other cancel.
                if (this.response[this.response.Length - 3] == 0x01)
                    Result.TransactionResult = AdariaTransactionResult.TIMEOUT;
                else
                    Result.TransactionResult = AdariaTransactionResult.CANCELLED;

                // A cancel is reported with Complete(true); the failure is carried in Result, not
                // in the completion flag.
                Complete(true);
            }
        }
    }
}
