/*
 * Sends a sale amount to the device and reads back the result and a transaction id. The
 * constructor turns the amount into ASCII cents with a two-digit length and frames it with STX,
 * SALE, ETX and an LRC. SetResponse buffers chunks until the frame is complete, checks the LRC
 * and, when the result is SUCCESS, reads the length-prefixed id after the result byte.
 */
using DeviceService.Helpers;
using NLog;
using System;
using System.Linq;
using System.Text;

namespace CreditHandler.Commands.GlobalConnectCastles
{
    public class SaleTransactionCommand : SerialCommand, iSerialCommand
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private decimal amount;

        public GCCastlesTransactionResult Result { get; set; }
        public string TransactionId { get; set; }

        public SaleTransactionCommand(decimal amount)
        {
            // Stays ERROR unless a valid reply sets another result.
            Result = GCCastlesTransactionResult.ERROR;
            timeout = 30000;

            // The stored copy is positive, but the sign test below uses the parameter, so a
            // negative amount builds no frame.
            this.amount = Math.Abs(amount);

            if (amount >= 0m)
            {
                // 12.50 becomes 1250 cents, then the ASCII bytes "1250"; 0.05 becomes "05" through
                // the minimum length of 2.
                byte[] _amount = amount.ToIntegerCurrency().ToByteDigits(2);
                command = new byte[] { (byte)GCCastlesCommandByte.STX, (byte)GCCastlesCommandByte.SALE };

                if (amount > 0m)
                {
                    // Length is sent as two ASCII digits, "04" for "1250".
                    command = command.Concat(_amount.Length.ToByteDigits(2)).ToArray();
                    command = command.Concat(_amount).ToArray();
                }
                else
                {
                    // A zero amount sends two 0x00 bytes in place of the length, with no digits
                    // after.
                    command = command.Concat(new byte[2]).ToArray();
                }

                command = command.Concat(new byte[] { (byte)GCCastlesCommandByte.ETX }).ToArray();
                command = command.Concat(new byte[] { CalculateLRC(command) }).ToArray();
            }
        }

        public override void SetResponse(byte[] response)
        {
            if (this.response == null)
            {
                this.response = response;
            }
            else
            {
                this.response = this.response.Concat(response).ToArray();
            }

            if (this.response.ResponseComplete())
            {
                if (this.response.ResponseLRC())
                {
                    try
                    {
                        Result = GCCastlesExtension.GetResponseResult(this.response[1]);

                        if (Result == GCCastlesTransactionResult.SUCCESS)
                        {
                            // Two ASCII digits at index 2 give the id length; the id starts at
                            // index 4.
                            var _transactionIdLength = int.Parse(Encoding.ASCII.GetString(this.response.Skip(2).Take(2).ToArray()));
                            TransactionId = Encoding.ASCII.GetString(this.response.Skip(4).Take(_transactionIdLength).ToArray());
                        }

                        Complete(true);
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "An unhandled exception occurred while parsing response");
                        Complete(false);
                    }
                }
                else
                {
                    logger.Error("Error - response failed LRC " + Encoding.ASCII.GetString(this.response));
                    Complete(false);
                }
            }
        }
    }
}
