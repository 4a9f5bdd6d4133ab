/*
 * Builds a sale request frame from an amount and quantity, sends it, and turns the terminal's
 * reply into a SwipeSale result. The constructor encodes the amount, the current local date and
 * time, and the quantity as BCD fields, then appends an LRC. A negative amount builds no frame and
 * presets the result to ERROR. In SetResponse, a first one-byte ACK enables response mode, and
 * chunks then accumulate until the frame ends with 0x03 and its LRC matches. The command code at
 * byte 7 then selects the sale, cancel or error handling.
 */
using CreditHandler.Extensions.Swipe;
using NLog;
using System;
using System.Linq;
using System.Text;

namespace CreditHandler.Commands.Swipe
{
    public class SaleTransactionCommand : DeviceService.Helpers.SerialCommand, DeviceService.Helpers.iSerialCommand
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Created in the constructor and filled in place by SetResponse, so callers read the
        /// outcome from this object after completion.
        /// </summary>
        public SwipeSale Result { get; set; }

        private bool responseMode;

        /// <summary>
        /// The amount and quantity are kept only for the success log message.
        /// </summary>
        private decimal amount;

        private int quantity;

        public SaleTransactionCommand(decimal amount, int quantity)
        {
            acknowledgment = new byte[] { ACK };
            timeout = 120000;

            this.amount = amount;
            this.quantity = quantity;

            Result = new SwipeSale();

            var dollarsTerminalArray = new byte[] { 0x00, 0x00 };
            var quantityHex = int.Parse(quantity.ToString(), System.Globalization.NumberStyles.HexNumber);
            // The decimal digits of the quantity are read as hex, which gives BCD: 12 becomes
            // 0x12. The byte cast keeps the low 8 bits, so 100 becomes 0x100 and then 0x00.
            var quantityTerminalArray = new byte[] { (byte)int.Parse(quantity.ToString(), System.Globalization.NumberStyles.HexNumber) };
            // Zero counts as a sale here. Only negative amounts take the ERROR branch.
            if (amount >= 0.0M)
            {
                // Dollars and cents fill the six BCD bytes of the amount. For example, 123.45
                // gives 00 00 00 01 23 45.
                var amountArray = amount.ToString("F2", System.Globalization.CultureInfo.InvariantCulture).Split('.');
                // The amount is formatted with the invariant culture so the separator is always
                // '.'. An amount with more than 10 integer digits gives more than 12 digits, and
                // PadLeft does not shorten it, so the field would exceed six bytes.
                dollarsTerminalArray = Convert.FromHexString((amountArray[0] + amountArray[1]).PadLeft(12, '0'));
                // Header 10 Bytes 02 02 03 00 00 1E 01 D2 00 00 
                // Transaction 11 Bytes
                // Lead by Field Seperator
                // 9F02 - Length 06 
                // Amount 6 Bytes - Transaction Amount - LL 2 Bytes / AA 2 Bytes / 00 00 00 00
                // 9A03 - Length 03
                // Yymmdd - Date - Use current Date - YY/MM/DD
                // 9F21 - Length 03
                // Hhmmss - Time
                // DF48 - Length 01
                // NN - Receipt Count, use quantity selected
                // 03 - Field Seperator
                var yearArray = new byte[] { Convert.ToByte((DateTime.Now.Year % 100).ToString(), 16), Convert.ToByte(DateTime.Now.Month.ToString(), 16), Convert.ToByte(DateTime.Now.Day.ToString(), 16) };
                // Each date and time part is encoded the same way as the quantity: its decimal
                // digits are read as hex. For example, 14:05:09 gives 14 05 09, and the year 2031
                // gives 31.
                var timeArray = new byte[] { Convert.ToByte(DateTime.Now.Hour.ToString(), 16), Convert.ToByte(DateTime.Now.Minute.ToString(), 16), Convert.ToByte(DateTime.Now.Second.ToString(), 16) };
                var transactionFieldArray = new byte[] { 0x02, 0x02, 0x03, 0x00, 0x00, 0x1E, 0x01, 0xD2, 0x00, 0x00, 0x00, 0x18 };
                transactionFieldArray = transactionFieldArray.Concat(new byte[] { 0x9F, 0x02, 0x06 }).ToArray();
                transactionFieldArray = transactionFieldArray.Concat(dollarsTerminalArray).ToArray();
                transactionFieldArray = transactionFieldArray.Concat(new byte[] { 0x9A, 0x03 }).Concat(yearArray).ToArray();
                transactionFieldArray = transactionFieldArray.Concat(new byte[] { 0x9F, 0x21, 0x03 }).Concat(timeArray).ToArray();
                transactionFieldArray = transactionFieldArray.Concat(new byte[] { 0xDF, 0x48, 0x01 }).Concat(quantityTerminalArray).ToArray();
                transactionFieldArray = transactionFieldArray.Concat(new byte[] { 0x03 }).ToArray();

                // The LRC covers every byte after the leading 0x02, up to and including the
                // closing 0x03, and is appended as the final byte. ResponseLRC checks replies over
                // the same span.
                var lrcArray = new byte[] { DeviceService.Helpers.SerialCommand.CalculateLRC(transactionFieldArray.Skip(1).Take(transactionFieldArray.Length - 1).ToArray()) };

                command = transactionFieldArray.Concat(lrcArray).ToArray();

                // The finished frame is kept as printed text in the result and logged, so it can
                // be inspected after the sale.
                Result.TransactionData = DeviceService.Helpers.SerialCommandRunner.PrintByteArray(command);
                logger.Info(Result.TransactionData);
            }
            else
            {
                // Credit
                Result.TransactionResult = SwipeTransactionResult.ERROR;               
            }
        }

        public override void SetResponse(byte[] response)
        {
            // Only the first one-byte chunk before response mode is treated as ACK or NAK. A NAK
            // ends the command as failed with an ERROR result.
            if (!responseMode && response.Length == 1)
            {
                if (response[0] == ACK)
                {
                    logger.Info("UPT1000 has accepted the SaleTransactionCommand");
                    responseMode = true;
                }
                else
                {
                    logger.Error("Problem with SaleTransactionCommand, UPT1000 has rejected command, transaction failed");
                    Result.TransactionResult = SwipeTransactionResult.ERROR;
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
            // The frame is decoded only when it is at least 6 bytes long, its second-last byte is
            // 0x03, and its last byte matches the LRC of the bytes between the first and last.
            if (this.response.ResponseComplete() && this.response.ResponseLRC())
            {
                // This local variable hides the inherited command field. It holds the reply code
                // mapped from byte 7, for example 0xD2 for SALE or 0xDA for CANCEL.
                var command = SwipeExtension.GetResponseCommand(this.response[7]);
                if (command == SwipeTransactionCommand.SALE)
                {
                    // A status byte of 0x05 is the only success value. Every other value is
                    // recorded as DECLINED, but the command still completes.
                    switch(this.response[15])
                    {
                        case 0x05:
                            logger.Info($"Reports transaction success for amount {amount} qty {quantity}");
                            Result.TransactionResult = SwipeTransactionResult.SUCCESS;
                            break;
                        default:
                            logger.Error("Transaction was declined by provider, transaction failed");
                            Result.TransactionResult = SwipeTransactionResult.DECLINED;
                            break;
                    }

                    // Byte 27 is read only when the length is at least 27 bytes. The Stan is the
                    // six ASCII bytes at offsets 19 to 24.
                    if(this.response.Length > 26)
                    {
                        // Stan
                        var stanString = Encoding.ASCII.GetString(this.response.Skip(19).Take(6).ToArray());
                        // Byte 27 gives the length of the card brand. For example, with a length
                        // of 4, the brand is bytes 28 to 31 and the card characters are bytes 35
                        // to 38. The guard length > 35 makes sure byte 35 exists, and Take(4)
                        // tolerates a shorter tail.
                        var cardBrandLength = (int)this.response[27];
                        if (this.response.Length > (31 + cardBrandLength))
                        {
                            // Card Brand
                            var cardBrand = Encoding.ASCII.GetString(this.response.Skip(28).Take(cardBrandLength).ToArray());
                            // Card Wildcard
                            var cardWildcard = Encoding.ASCII.GetString(this.response.Skip(31 + cardBrandLength).Take(4).ToArray());
                            Result.CardBrand = cardBrand;
                            Result.CardNumber = cardWildcard;
                        }
                        // The Stan is set whenever the reply passes 26 bytes, even when the brand
                        // and card fields are absent.
                        Result.Stan = stanString; 
                    }

                    // This succeeds at the command level for both approved and declined sales.
                    // TransactionResult tells them apart.
                    Complete(true);
                    return;
                }
                if (command == SwipeTransactionCommand.CANCEL)
                {
                    logger.Error("Cancel transaction received, transaction failed");
                    // A status byte of 0x01 on a cancel reply is recorded as TIMEOUT, and any
                    // other value as CANCELLED. In both cases the command completes with true.
                    if (this.response[15] == 0x01)
                    {
                        Result.TransactionResult = SwipeTransactionResult.TIMEOUT;
                    }
                    else
                    {
                        Result.TransactionResult = SwipeTransactionResult.CANCELLED;
                    }
                    Complete(true);
                    return;
                }
                // A valid frame carrying any other command code ends as ERROR and fails the
                // command.
                Result.TransactionResult = SwipeTransactionResult.ERROR;
                Complete(false);
            }
        }
    }
}
