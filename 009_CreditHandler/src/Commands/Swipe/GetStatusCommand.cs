/*
 * Asks the terminal for ACI online status, maximum vend count and maximum amount, and decodes the
 * reply. A first one-byte ACK enables response mode, and any other single byte fails the command.
 * Chunks are then appended until the buffer is exactly 31 bytes, when the three fields are read
 * from fixed offsets. Initialize clears the handshake flag so a reused instance expects a fresh
 * ACK.
 */
using CreditHandler.Extensions.Swipe;
using NLog;
using System;
using System.Linq;

namespace CreditHandler.Commands.Swipe
{
    public class GetStatusCommand : DeviceService.Helpers.SerialCommand, DeviceService.Helpers.iSerialCommand
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public bool IsAciConnected { get; set; }

        public int MaxVends { get; set; }

        public decimal MaxAmount { get; set; }

        /// <summary>
        /// Cleared in Initialize and set by the ACK. It separates the handshake byte from reply
        /// data.
        /// </summary>
        private bool responseMode;

        public GetStatusCommand()
        {
            timeout = 30000;

            // Extract Details
            // Extract ACI ON LINE Status
            // Extract Max Number of Vends
            // Extrace Max Tank contents in Cents
            command = new byte[] { 0x02, 0x02, 0x03, 0x00, 0x00, 0x0f, 0x01, 0x02, 0x03, 0x00, 0x00, 0x09, 0xdf, 0x79, 0x00, 0xdf, 0x7a, 0x00, 0xdf, 0x7b, 0x00, 0x03, 0xa3 };
        }

        public override void Initialize()
        {
            // The flag is reset here so that a rerun of this instance treats the next single byte
            // as a new handshake and not as data.
            responseMode = false;
            base.Initialize();
        }

        public override void SetResponse(byte[] response)
        {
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

            if (this.response == null)
            {
                this.response = response;
            }
            else
            {
                this.response = this.response.Concat(response).ToArray();
            }

            // Only a 31-byte buffer is decoded. Other lengths keep the command waiting for more
            // chunks.
            if (this.response.Length == 31)
            {
                // A zero at byte 15 means the ACI is online. The flag is set from it on each
                // reply.
                if (this.response[15] == 0x00)
                {
                    IsAciConnected = true;
                }
                else
                {
                    IsAciConnected = false;
                }
                // The byte's two hex digits are parsed as a decimal number, so it is read as BCD.
                // For example, 0x25 becomes "25", which is 25. A byte with a hex letter, such as
                // 0x1A, makes int.Parse throw a FormatException.
                MaxVends = int.Parse(BitConverter.ToString(new byte[] { this.response[19] }));
                // Bytes 23 to 28 form a 12-digit BCD amount in cents. For example, 00 00 00 01 50
                // 00 becomes "000000015000", which is trimmed to "15000" and divided by 100 to
                // give 150.00.
                var maxAmountString = BitConverter.ToString(this.response.Skip(23).Take(6).ToArray());
                maxAmountString = maxAmountString.Replace("-", "").TrimStart(new char[] { '0' });
                // When all six bytes are zero, trimming leaves an empty string, and "0" is
                // substituted so the amount parses as 0.
                MaxAmount = decimal.Parse(string.IsNullOrEmpty(maxAmountString) ? "0" : maxAmountString) / 100;

                Complete(true);
                return;
            }
        }

    }
}
