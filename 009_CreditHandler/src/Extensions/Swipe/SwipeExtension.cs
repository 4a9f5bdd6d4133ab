/*
 * Frame helpers used by the Swipe commands as they decode replies. ResponseComplete checks that a
 * buffer ends its frame. ResponseLRC checks the checksum. GetResponseCommand maps the reply code
 * at byte 7 to a SwipeTransactionCommand value, and the commands branch on that value.
 */
using NLog;
using System.Linq;

namespace CreditHandler.Extensions.Swipe
{
    public static class SwipeExtension
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// A frame counts as ended only if it has at least six bytes and its second-last byte is
        /// 0x03, so the last byte is free to be the LRC.
        /// </summary>
        public static bool ResponseComplete(this byte[] response)
        {
            if (response == null || response.Length < 6 || response[response.Length - 2] != 0x03)
                return false;
            return true;
        }

        public static Commands.Swipe.SwipeTransactionCommand GetResponseCommand(byte commandByte)
        {
            // Codes not listed in the switch, such as 0xD3, map to ERROR.
            var result = Commands.Swipe.SwipeTransactionCommand.ERROR;

            switch (commandByte)
            {
                case 0xD2:
                    result = Commands.Swipe.SwipeTransactionCommand.SALE;
                    break;
                case 0xDA:
                    result = Commands.Swipe.SwipeTransactionCommand.CANCEL;
                    break;
                case 0x02:
                    result = Commands.Swipe.SwipeTransactionCommand.STATUS;
                    break;
                case 0x00:
                    result = Commands.Swipe.SwipeTransactionCommand.REBOOT;
                    break;
                case 0xA5:
                    result = Commands.Swipe.SwipeTransactionCommand.CARDSWIPE;
                    break;
                case 0xA6:
                    result = Commands.Swipe.SwipeTransactionCommand.BARCODE;
                    break;
                case 0xA7:
                    result = Commands.Swipe.SwipeTransactionCommand.HEARTBEAT;
                    break;
            }
            return result;
        }

        public static bool ResponseLRC(this byte[] response)
        {
            // For a 10-byte frame, the LRC is computed over bytes 1 to 8, from after the leading
            // 0x02 through the 0x03. This is the same span the commands use when they append their
            // own LRC.
            var calculatedLRC = DeviceService.Helpers.SerialCommand.CalculateLRC(response.Skip(1).Take(response.Length - 2).ToArray());
            var lrc = response[response.Length - 1];
            return calculatedLRC == lrc;
        }
    }
}
