/*
 * Waits for one unsolicited frame from the terminal and classifies it as a card swipe or a
 * heartbeat. There is no ACK handshake: every chunk, including a single byte, is appended to the
 * response buffer. Once the frame ends with 0x03 before its last byte and the LRC matches, byte 7
 * selects the outcome. CARDSWIPE completes successfully. HEARTBEAT first decodes ACI status,
 * maximum vends and maximum amount. Any other code fails. A bad LRC, or a buffer that does not
 * begin with 02 03 02, fails the command early. Initialize resets Result to ERROR before each run.
 */
using CreditHandler.Extensions.Swipe;
using NLog;
using System;
using System.Linq;

namespace CreditHandler.Commands.Swipe
{
    public class SessionBeginCommand : DeviceService.Helpers.SerialCommand, DeviceService.Helpers.iSerialCommand
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public bool IsAciConnected { get; set; }


        public int MaxVends { get; set; }

        public decimal MaxAmount { get; set; }

        public string StoredValueCardNumber { get; set; }

        public SwipeTransactionResult Result { get; set; }

        public SessionBeginCommand()
        {
            acknowledgment = new byte[] { ACK };

        }

        public override void Initialize()
        {
            base.Initialize();

            StoredValueCardNumber = string.Empty;
            // ERROR is the default, so a run that fails or sees an unknown frame leaves Result as
            // ERROR.
            Result = SwipeTransactionResult.ERROR;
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
            // Until the terminator arrives, only the prefix check in the else branch runs.
            if (this.response.ResponseComplete())
            {
                if (this.response.ResponseLRC())
                {
                    var command = SwipeExtension.GetResponseCommand(this.response[7]);
                    if (command == SwipeTransactionCommand.CARDSWIPE)
                    {
                        Result = SwipeTransactionResult.CARDSWIPE;
                        Complete(true);
                        return;
                    }
                    else if (command == SwipeTransactionCommand.HEARTBEAT)
                    {
                        // A zero at byte 15 means the ACI is online. Any other value means it is
                        // not.
                        IsAciConnected = this.response[15] == 0x00;
                        // The single byte is read as two BCD digits. For example, 0x10 gives 10. A
                        // hex letter in the byte makes int.Parse throw.
                        MaxVends = int.Parse(BitConverter.ToString(new byte[] { this.response[19] }));
                        var maxAmountString = BitConverter.ToString(this.response.Skip(23).Take(6).ToArray());
                        // Six BCD bytes become 12 digits, and the leading zeros are trimmed. For
                        // example, 00 00 00 00 25 00 gives "2500", which is 25.00. When every byte
                        // is zero, trimming leaves an empty string, which is read as 0.
                        maxAmountString = maxAmountString.Replace("-", "").TrimStart(new char[] { '0' });
                        MaxAmount = maxAmountString.Length == 0 ? 0m : decimal.Parse(maxAmountString) / 100;
                        Result = SwipeTransactionResult.HEARTBEAT;
                        Complete(true);
                        return;
                    }
                    else
                    {
                        // A valid frame with any other code, such as a sale reply, fails the
                        // command, and Result stays ERROR.
                        Complete(false);
                        return;
                    }
                }
                else
                {
                    logger.Error("SessionBegin Command - LRC check failed, discarding");
                    Complete(false);
                    return;
                }

            }
            else
            {
                // Buffers of one or two bytes are not checked yet. From three bytes on, a prefix
                // other than 02 03 02 is dropped at once instead of waiting for a terminator that
                // may never come.
                if (this.response.Length > 2 && !(this.response.Take(3).SequenceEqual(new byte[] { 0x02, 0x03, 0x02 })))
                {
                    logger.Error("SessionBegin Command - invalid response, discarding");
                    Complete(false);
                    return;
                }
            }
        }
    }
}
