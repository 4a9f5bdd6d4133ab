/*
 * Sends a fixed reboot request to the terminal. A first one-byte ACK switches to response mode,
 * and any other single byte logs an error and fails the command. Later chunks are appended, and
 * the command succeeds once exactly 14 bytes have accumulated. The reply's contents are never
 * inspected.
 */
using CreditHandler.Extensions.Swipe;
using NLog;
using System.Linq;

namespace CreditHandler.Commands.Swipe
{
    public class RebootTerminalCommand : DeviceService.Helpers.SerialCommand, DeviceService.Helpers.iSerialCommand
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set by the ACK. Until then, a one-byte chunk is the handshake.
        /// </summary>
        private bool responseMode;

        public RebootTerminalCommand()
        {
            timeout = 3000;

            command = new byte[] { 0x02, 0x02, 0x03, 0x00, 0x00, 0x06, 0x01, 0x00, 0x01, 0x00, 0x00, 0x00, 0x03, 0x04 };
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
                    logger.Error("Problem with Reboot device command, transmission failed");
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

            // Only the length is checked. A buffer that skips past 14 bytes never completes.
            if (this.response.Length == 14)
            {
                // Device Rebooted
                Complete(true);
            }
        }
    }
}
