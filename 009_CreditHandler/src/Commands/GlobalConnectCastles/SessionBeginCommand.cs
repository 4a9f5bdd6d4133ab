/*
 * Reads the device's reply to a session start, which carries either a stored value card number or
 * a heartbeat with status records. SetResponse buffers chunks until ETX and LRC arrive and checks
 * the LRC. On SUCCESS the card number follows a two-digit ASCII length at index 2. On HEARTBEAT it
 * walks records of one type byte, two length digits and a value, as GetSettingsCommand does, and
 * readSettingData stores each value. Parse errors end the command with Complete(false).
 */
using DeviceService.Helpers;
using NLog;
using System;
using System.Linq;
using System.Text;

namespace CreditHandler.Commands.GlobalConnectCastles
{
    public class SessionBeginCommand : SerialCommand, iSerialCommand
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public GCCastlesTransactionResult Result { get; set; }

        public string StoredValueCardNumber { get; set; }
        public bool Offline { get; set; }
        public int PendingTransactions { get; set; }
        public int CellularReception { get; set; }
        public string IpAddress { get; set; }

        public override void Initialize()
        {
            // StoredValueCardNumber is reset after the base reset, so a reused command does not
            // report an earlier card.
            base.Initialize();
            StoredValueCardNumber = string.Empty;
        }

        public SessionBeginCommand()
        {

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

                        var _length = 0;

                        if (Result == GCCastlesTransactionResult.SUCCESS)
                        {
                            _length = int.Parse(Encoding.ASCII.GetString(this.response.Skip(2).Take(2).ToArray()));

                            // A zero length leaves the card number as set by Initialize.
                            if (_length > 0)
                            {
                                StoredValueCardNumber = Encoding.ASCII.GetString(this.response.Skip(4).Take(_length).ToArray());
                            }
                        }
                        else if (Result == GCCastlesTransactionResult.HEARTBEAT)
                        {
                            var _startHeader = 2;
                            var _startLength = 1;
                            var _dataLength = 2;

                            // Loop ends once fewer than three bytes remain, which is always the
                            // case at the trailing ETX and LRC.
                            while (_startHeader + _startLength + _dataLength <= this.response.Length)
                            {
                                _length = int.Parse(Encoding.ASCII.GetString(this.response.Skip(_startHeader + _startLength).Take(_dataLength).ToArray()));
                                readSettingData(this.response.Skip(_startHeader).Take(_startLength + _dataLength + _length).ToArray());

                                _startHeader = _startHeader + _startLength + _dataLength + _length;
                            }
                        }

                        // Heartbeats and other results also complete with true; callers read
                        // Result to tell them apart.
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

        //Set register variable value
        private void readSettingData(byte[] setting)
        {
            // A bad record is logged and skipped without stopping the loop.
            try
            {
                var _typeLength = 1;
                var _dataLength = 2;

                var _length = int.Parse(Encoding.ASCII.GetString(setting.Skip(_typeLength).Take(_dataLength).ToArray()));
                var _setting = setting.Skip(_typeLength + _dataLength).Take(_length).ToArray();

                switch (setting[0])
                {
                    case (byte)'1':
                        // Unlike OfflineCC in GetSettingsCommand, Offline is true only when the
                        // first value byte is '0'; an empty value gives false.
                        Offline = _setting.FirstOrDefault() == (byte)'0';
                        break;
                    case (byte)'2':
                        PendingTransactions = int.Parse(Encoding.ASCII.GetString(_setting));
                        break;
                    case (byte)'3':
                        // An empty value reads as 0 instead of throwing.
                        CellularReception = _setting.Length > 0 ? int.Parse(Encoding.ASCII.GetString(_setting)) : 0;
                        break;
                    case (byte)'4':
                        IpAddress = Encoding.ASCII.GetString(_setting);
                        break;
                    default:
                        // Unknown record types are logged and ignored.
                        logger.Error("Unrecognized GctSetting Type");
                        break;
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "An unhandled exception has occurred");
            }
        }
    }
}
