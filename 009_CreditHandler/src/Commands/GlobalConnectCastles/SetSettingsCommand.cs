/*
 * Writes one setting to the device and reads back only the result byte. Both constructors build
 * STX, SET and the setting byte, then a two-digit ASCII length and the value bytes when there is a
 * value, then ETX and an LRC over all of it. SetResponse buffers chunks until the frame is
 * complete, checks the LRC and maps byte 1 to Result.
 */
using DeviceService.Helpers;
using NLog;
using System;
using System.Linq;
using System.Text;

namespace CreditHandler.Commands.GlobalConnectCastles
{
    public class SetSettingsCommand : SerialCommand, iSerialCommand
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public GCCastlesTransactionResult Result { get; set; }

        public SetSettingsCommand(GctSetting setting, int value)
        {
            timeout = 60000;
            command = new byte[] { (byte)GCCastlesCommandByte.STX, (byte)GCCastlesCommandByte.SET };
            command = command.Concat(new byte[] { ((byte)setting) }).ToArray();

            // Digits of the absolute value, e.g. 30 gives "30", framed as length "02" then "30".
            byte[] _command = value.ToByteDigits(1);

            // A zero value sends no length or value bytes, leaving STX, SET, setting, ETX and LRC.
            if (value > 0)
            {
                command = command.Concat(_command.Length.ToByteDigits(2)).ToArray();
                command = command.Concat(_command).ToArray();
            }

            command = command.Concat(new byte[] { (byte)GCCastlesCommandByte.ETX }).ToArray();
            command = command.Concat(new byte[] { CalculateLRC(command) }).ToArray();
        }

        public SetSettingsCommand(GctSetting setting, string value)
        {
            timeout = 60000;
            command = new byte[] { (byte)GCCastlesCommandByte.STX, (byte)GCCastlesCommandByte.SET };
            command = command.Concat(new byte[] { ((byte)setting) }).ToArray();

            byte[] _command = Encoding.ASCII.GetBytes(value);

            // An empty string likewise sends no length or value bytes.
            if (value.Length > 0)
            {
                // Length counts the encoded bytes, written as two ASCII digits.
                command = command.Concat(_command.Length.ToByteDigits(2)).ToArray();
                command = command.Concat(_command).ToArray();
            }

            command = command.Concat(new byte[] { (byte)GCCastlesCommandByte.ETX }).ToArray();
            command = command.Concat(new byte[] { CalculateLRC(command) }).ToArray();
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
                        // Only the result byte is read; the reply carries no data this command
                        // uses.
                        Result = GCCastlesExtension.GetResponseResult(this.response[1]);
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
