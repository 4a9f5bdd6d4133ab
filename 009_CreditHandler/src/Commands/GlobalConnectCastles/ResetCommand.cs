/*
 * Sends a reset to the device as an STX, 0x37, ETX frame followed by an LRC byte, and reads the
 * reply. The explicit iSerialCommand members forward to the SerialCommand base. SetResponse
 * gathers received chunks until GCCastlesExtension reports a complete frame. It then checks the
 * frame's LRC, maps the second byte to Result and completes true, or completes false.
 */
using CreditHandler;
// ReSharper disable IdentifierTypo
using System;
using System.Linq;
using DeviceService.Helpers;
using NLog;

namespace CreditHandler.Commands.GlobalConnectCastles
{
    /// <inheritdoc />  
    public class ResetCommand : SerialCommand, iSerialCommand
    {
        /// <summary>
        /// The new modifier hides the base logger so that entries are named after this class.
        /// </summary>
        private static new readonly Logger logger = LogManager.GetCurrentClassLogger();
        event EventHandler<bool> iSerialCommand.CommandComplete
        {
            add => base.CommandComplete += value;
            remove => base.CommandComplete -= value;
        }

        byte[] iSerialCommand.GetCommand()
        {
            return GetCommand();
        }
        byte[] iSerialCommand.GetAcknowledgement()
        {
            return GetAcknowledgement();
        }
        byte[] iSerialCommand.GetResponse()
        {
            return GetResponse();
        }
        int iSerialCommand.GetTimeout()
        {
            return GetTimeout();
        }
        
        void iSerialCommand.Complete(bool success)
        {
            base.Complete(success);
        }

        public GCCastlesTransactionResult Result { get; set; }

        public ResetCommand()
        {
            timeout = 60000;
            command = new byte[] {(byte)GCCastlesCommandByte.STX, 0x37, (byte)GCCastlesCommandByte.ETX}; //Simple reset
            // The LRC is computed over the three frame bytes, so it must be appended last.
            command = command.Concat(new[] { CalculateLRC(command) }).ToArray();
        }

        public override void SetResponse(byte[] response)
        {
            if (this.response == null)
                this.response = response;
            else
                this.response = this.response.Concat(response).ToArray();

            // A partial frame leaves the command open for the next chunk.
            if (GCCastlesExtension.ResponseComplete(this.response))
            {
                if (GCCastlesExtension.ResponseLRC(this.response))
                    try
                    {
                        // Any exception from indexing or mapping, such as a frame under two bytes,
                        // completes false.
                        Result = GCCastlesExtension.GetResponseResult(this.response[1]);
                        base.Complete(true);
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "An unhandled exception occurred while parsing response");
                        base.Complete(false);
                    }
                else
                {
                    logger.Error("Error - response failed LRC " + System.Text.Encoding.ASCII.GetString(this.response));
                    base.Complete(false);
                }
            }
        }

    }
}
