/*
 * Asks the device for its settings and fills one property per setting from the reply. The
 * constructor builds STX, GET, an optional setting byte, ETX and an LRC over all of them.
 * SetResponse buffers chunks until the frame ends in ETX and LRC, checks the LRC, reads the result
 * byte at index 1 and, on success, walks the records that follow. Each record is one type byte,
 * two ASCII length digits and that many value bytes, and readSettingData copies its value into the
 * matching property.
 */
using DeviceService.Helpers;
using NLog;
using System;
using System.Linq;
using System.Text;

namespace CreditHandler.Commands.GlobalConnectCastles
{
    public class GetSettingsCommand : SerialCommand, iSerialCommand
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Null when the request carries no setting byte.
        /// </summary>
        private GctSetting? setting;

        public GCCastlesTransactionResult Result { get; set; }

        // Gat Setting
        public string SerialNumber { get; set; }
        public bool OfflineCC { get; set; }
        public int RetryInterval { get; set; }
        public int MaxRetries { get; set; }
        public int PiggybackRetries { get; set; }
        public string AssetID { get; set; }
        public string LicenseID { get; set; }
        public string SiteID { get; set; }
        public string DeviceID { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string MacAddress { get; set; }
        public string IccID { get; set; }
        public string Version { get; set; }
        public bool Endpoint { get; set; }
        public string OperatorID { get; set; }

        public GetSettingsCommand(GctSetting? setting = null)
        {
            SerialNumber = string.Empty;
            timeout = 60000;
            command = new byte[] { (byte)GCCastlesCommandByte.STX, (byte)GCCastlesCommandByte.GET };

            if (setting != null)
            {
                // A single setting byte between GET and ETX narrows the request to that setting.
                command = command.Concat(new byte[] { ((byte)setting.Value) }).ToArray();
                this.setting = setting;
            }

            command = command.Concat(new byte[] { (byte)GCCastlesCommandByte.ETX }).ToArray();
            // LRC covers every byte from STX through ETX.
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

            // Partial frames are kept in the buffer and nothing else happens until the ETX and LRC
            // arrive.
            if (this.response.ResponseComplete())
            {
                if (this.response.ResponseLRC())
                {
                    try
                    {
                        // Index 1 carries the ASCII result digit mapped by GetResponseResult.
                        Result = GCCastlesExtension.GetResponseResult(this.response[1]);

                        if (Result == GCCastlesTransactionResult.SUCCESS)
                        {
                            var _startLength = 1;
                            var _startHeader = 2;
                            var _dataLength = 2;
                            var _length = 0;

                            // Records start at index 2. For the bytes '1' '0' '3' 'A' 'B' 'C' the
                            // length is 3 and the next header begins at 2 + 1 + 2 + 3 = 8. The
                            // trailing ETX and LRC are too short to form a header, so the loop
                            // stops there.
                            while (_startHeader + _startLength + _dataLength <= this.response.Length)
                            {
                                // A length field that is not digits throws here, outside
                                // readSettingData, so the whole reply ends in the catch below with
                                // Complete(false).
                                _length = int.Parse(Encoding.ASCII.GetString(this.response.Skip(_startHeader + _startLength).Take(_dataLength).ToArray()));
                                readSettingData(this.response.Skip(_startHeader).Take(_startLength + _dataLength + _length).ToArray());

                                _startHeader = _startHeader + _startLength + _dataLength + _length;
                            }
                        }

                        // Non-success results also complete with true; the outcome is read from
                        // Result.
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
                    // An LRC mismatch logs the frame as ASCII text and fails the command.
                    logger.Error("Error - response failed LRC " + Encoding.ASCII.GetString(this.response));
                    Complete(false);
                }
            }
        }

        //Set register variable value
        private void readSettingData(byte[] setting)
        {
            // Errors in one record are logged here and skipped, so the loop goes on with the next
            // record.
            try
            {
                var _typeLength = 1;
                var _dataLength = 2;

                var _length = int.Parse(Encoding.ASCII.GetString(setting.Skip(_typeLength).Take(_dataLength).ToArray()));
                var _setting = setting.Skip(_typeLength + _dataLength).Take(_length).ToArray();

                switch (setting[0])
                {
                    case (byte)GctSetting.SERIALNUMBER:
                        SerialNumber = Encoding.ASCII.GetString(_setting);
                        break;
                    case (byte)GctSetting.OFFLINECC:
                        // Any first value byte other than '0', or an empty value, gives true.
                        OfflineCC = _setting.FirstOrDefault() != (byte)'0';
                        break;
                    case (byte)GctSetting.RETRYINTERVAL:
                        // A non-numeric value throws and is caught below, leaving the property
                        // unchanged.
                        RetryInterval = int.Parse(Encoding.ASCII.GetString(_setting));
                        break;
                    case (byte)GctSetting.MAXRETRIES:
                        MaxRetries = int.Parse(Encoding.ASCII.GetString(_setting));
                        break;
                    case (byte)GctSetting.PIGGYBACKRETRIES:
                        PiggybackRetries = int.Parse(Encoding.ASCII.GetString(_setting));
                        break;
                    case (byte)GctSetting.ASSETID:
                        AssetID = Encoding.ASCII.GetString(_setting);
                        break;
                    case (byte)GctSetting.LICENSEID:
                        LicenseID = Encoding.ASCII.GetString(_setting);
                        break;
                    case (byte)GctSetting.SITEID:
                        SiteID = Encoding.ASCII.GetString(_setting);
                        break;
                    case (byte)GctSetting.DEVICEID:
                        DeviceID = Encoding.ASCII.GetString(_setting);
                        break;
                    case (byte)GctSetting.USERNAME:
                        Username = Encoding.ASCII.GetString(_setting);
                        break;
                    case (byte)GctSetting.PASSWORD:
                        Password = Encoding.ASCII.GetString(_setting);
                        break;
                    case (byte)GctSetting.MACADDRESS:
                        MacAddress = Encoding.ASCII.GetString(_setting);
                        break;
                    case (byte)GctSetting.ICCID:
                        IccID = Encoding.ASCII.GetString(_setting);
                        break;
                    case (byte)GctSetting.VERSION:
                        Version = Encoding.ASCII.GetString(_setting);
                        break;
                    case (byte)GctSetting.ENDPOINT:
                        // Same rule as OfflineCC: only a leading '0' gives false.
                        Endpoint = _setting.FirstOrDefault() != (byte)'0';
                        break;
                    case (byte)GctSetting.OPERATORID:
                        OperatorID = Encoding.ASCII.GetString(_setting);
                        break;
                    default:
                        // Unknown record types are logged and ignored; parsing continues.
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
