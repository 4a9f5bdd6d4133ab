using System.Linq;
using NLog;
// ReSharper disable InconsistentNaming
// ReSharper disable IdentifierTypo

namespace CreditHandler.Commands.GlobalConnectCastles
{
    /// <summary>
    /// ResetCommand.Result is given one of these values, taken from byte 1 of the reply.
    /// </summary>
    public enum GCCastlesTransactionResult
    {
        SUCCESS = 1,
        DECLINED = 2,
        CANCELLED = 3,
        OFFLINE = 4,
        HEARTBEAT = 5,
        ERROR = 9,
    }

    /// <summary>
    /// Frame bytes: STX and ETX around every frame; the command byte after STX is an ASCII code,
    /// as '6' (serial number) and '7' (reset) are.
    /// </summary>
    public enum GCCastlesCommandByte : byte
    {
        STX = 0x02,
        ETX = 0x03,
        SALE = 0x31,
        GET = 0x32,
        SET = 0x33,
    }

    public enum GCCastlesDeclineReason
    {
        INSUFFICIENT_FUNDS = 1,
        ACCOUNT_ERROR = 2,
        CREDIT_DECLINED = 3,
        ERROR = 9
    }

    /// <summary>
    /// These values are ASCII codes: 0x31 to 0x34 are the characters '1' to '4'.
    /// </summary>
    public enum GctHeartbeat
    {
        OFFLINE = 0x31,
        PENDING = 0x32,
        RECEPTION = 0x33,
        IPADDRESS = 0x34,
    }

    // Setting strings as modified from DEX documentation that were found in Firmware Update Document for ICT 6000 and KIOSK 7000
    // Also from Firmware Update Document for M2000 and M3000
    // all ALL CAPS refer to the documentation rather than specific values
    public enum GctSetting
    {
        SERIALNUMBER = 0x31,              // CCB_SERIAL_NUMBER('1'),                              Manual value 49
        OFFLINECC = 0x32,                 // CCB_PERMIT_CC_TRANSACTIONS_WHEN_OFFLINE('2'),        Manual value 50
        RETRYINTERVAL = 0x33,             // CCB_NON_RESPONSE_RETRY_INTERVAL('3'),                Manual value 51
        MAXRETRIES = 0x34,                // CCB_NON_RESPONSE_MAX_RETRIES('4'),                   Manual value 52
        PIGGYBACKRETRIES = 0x35,          // CCB_PIGGYBACK_RETRIES('5'),                          Manual value 53
        ASSETID = 0x36,                   // CCB_ASSET_ID('6'),                                   Manual value 54
        LICENSEID = 0x37,                 // CCB_LICENSE_PLATE_ID_('7'),                          Manual value 55
        SITEID = 0x38,                    // CCB_SITE_ID('8'),                                    Manual value 56
        DEVICEID = 0x39,                  // CCB_USER_DEFINED_7_DEVICE_ID('9'),                   Manual value 57
        /// <summary>
        /// The values jump from 0x39 to 0x40, so USERNAME is '@' rather than ':'.
        /// </summary>
        USERNAME = 0x40,                  // CCB_SKANDIC_USERNAME('@'),                           Manual value 64
        PASSWORD = 0x41,                  // CCB_SKANDIC_PASSWORD('A'),                           Manual value 65
        MACADDRESS = 0x42,                // CCB_ETHERNET_MAC_ADDRESS('B'),                       Manual value 66
        ICCID = 0x43,                     // CCB_ICCID('C'),                                      Manual value 67
        VERSION = 0x44,                   // CCB_CCB_SOFTWARE_VERSION('D'),                       Manual value 68
        ENDPOINT = 0x45,                  // CCB_SOCKET_SERVER_ENDPOINT_"IP_ADDRESS"_PORT('E'),   Manual value 69
        OPERATORID = 0x46                 // CCB_OPERATOR_CONTROLLER_ID('F'),                     Manual value 70
    }

}
