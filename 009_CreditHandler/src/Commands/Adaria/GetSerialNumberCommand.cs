/*
 * Sends a fixed request frame to the terminal and builds the serial number from the reply. The
 * first one-byte reply is the handshake: ACK switches the command into response mode, and any
 * other byte logs an error and completes as failed. After that, each chunk is appended to the
 * inherited response buffer. When the buffer is exactly 33 bytes long, the 16 ASCII bytes starting
 * at offset 15 become SerialNumber and the command completes successfully.
 */
using CreditHandler.Extensions.Adaria;
using NLog;
using System.Linq;
using System.Text;

namespace CreditHandler.Commands.Adaria
{
    public class GetSerialNumberCommand : DeviceService.Helpers.SerialCommand, DeviceService.Helpers.iSerialCommand
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public string SerialNumber { get; set; }

        public string SwVersion { get; set; }

        /// <summary>
        /// Stays false until the ACK arrives. While it is false, a one-byte chunk is read as the
        /// handshake and not as reply data.
        /// </summary>
        private bool responseMode;

        public GetSerialNumberCommand()
        {
            timeout = 5000;

            // Request Block Details - 47 Bytes
            // Requests for Field 9C/USN (15 time, 4B) & Field 02 for software version
            command = new byte[] { 0x02, 0x02, 0x03, 0x00, 0x00, 0x09, 0x01, 0x02, 0x00, 0x00, 0x00, 0x03, 0xdf, 0x02, 0x00, 0x03, 0xd6 };
            SerialNumber = string.Empty;
            SwVersion = string.Empty;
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

            // The command completes only at an exact length of 33. A buffer that grows past 33
            // never matches, so the command stays incomplete.
            if(this.response.Length == 33)
            {
                // Serial Number
                SerialNumber = Encoding.ASCII.GetString(this.response.Skip(15).Take(16).ToArray());
                Complete(true);
            }
        }
    }
}
