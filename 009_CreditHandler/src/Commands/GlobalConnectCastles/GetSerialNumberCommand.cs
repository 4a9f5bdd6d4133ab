/*
 * Builds a serial-number request frame for a card device and parses the reply into Result and
 * SerialNumber. The constructor builds a fixed frame. SetResponse is fed incoming byte chunks and
 * appends them. Once the frame is complete and passes its LRC check, SetResponse reads the result
 * code and, on success, the serial number, then signals completion through the base class. The
 * explicit iSerialCommand members forward to the base class's event and methods.
 */
using DeviceService.Helpers;
using System;
using System.Linq;
using System.Text;
using NLog;

namespace CreditHandler.Commands.GlobalConnectCastles
{
    public class GetSerialNumberCommand : SerialCommand, iSerialCommand
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public GCCastlesTransactionResult Result { get; set; }
        public string SerialNumber { get; set; }

        public GetSerialNumberCommand()
        {
            this.SerialNumber = String.Empty;
            this.timeout = 60 * 1000;

            // The frame is STX, ASCII '6', ETX; the LRC is computed over those three bytes and
            // appended as a fourth byte.
            this.command = new byte[] { (byte)GCCastlesCommandByte.STX, (byte)'6', (byte)GCCastlesCommandByte.ETX };
            this.command = this.command.Concat(new byte[] { SerialCommand.CalculateLRC(this.command) }).ToArray();
        }

        /// <summary>
        /// Chunks are appended so a reply split across several reads is parsed only once
        /// ResponseComplete sees the whole frame; until then nothing completes.
        /// </summary>
        public override void SetResponse(byte[] response)
        {
            //assemble response
            if (this.response == null)
                this.response = response;
            else
                this.response = this.response.Concat(response).ToArray();

            //parse response
            if (GCCastlesExtension.ResponseComplete(this.response))
            {
                if (GCCastlesExtension.ResponseLRC(this.response))
                {
                    try
                    {
                        //check response result
                        Result = GCCastlesExtension.GetResponseResult(this.response[1]);

                        // A non-success result still completes with true and leaves SerialNumber
                        // empty, so callers must check Result.
                        if (Result == GCCastlesTransactionResult.SUCCESS)
                        {
                            //check serial number length
                            int length = Int32.Parse(Encoding.ASCII.GetString(this.response.Skip(2).Take(2).ToArray()));

                            //check serial number
                            this.SerialNumber = Encoding.ASCII.GetString(this.response.Skip(4).Take(length).ToArray());
                        }

                        this.Complete(true);
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "An unhandled exception occurred while parsing response");
                        this.Complete(false);
                    }
                }
                else
                {
                    logger.Error("Error - response failed LRC " + Encoding.ASCII.GetString(this.response));
                    this.Complete(false);
                }
            }
        }

        event EventHandler<bool> iSerialCommand.CommandComplete
        {
            add { this.CommandComplete += value; }
            remove { this.CommandComplete -= value; }
        }

        byte[] iSerialCommand.GetCommand()
        {
            return this.GetCommand();
        }

        byte[] iSerialCommand.GetResponse()
        {
            return this.GetResponse();
        }
    }
}
