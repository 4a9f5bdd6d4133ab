/*
 * Shared helpers for the command classes in this namespace. They test whether a buffered reply
 * ends with ETX and a matching LRC, turn a decimal amount into whole cents, write integers as
 * zero-padded ASCII digits, and map the single ASCII result and decline bytes to enums.
 */
using DeviceService.Helpers;
using NLog;
using System;
using System.Linq;
using System.Text;

namespace CreditHandler.Commands.GlobalConnectCastles
{
    public static class GCCastlesExtension
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// A frame counts as complete only when it has at least four bytes and the first ETX byte
        /// sits just before the last byte, which holds the LRC.
        /// </summary>
        public static bool ResponseComplete(this byte[] response)
        {
            if (response != null && response.Length >= 4)
            {
                var etxIndex = Array.IndexOf(response, (byte)GCCastlesCommandByte.ETX);
                var etxPos = response.Length - 2;

                return etxIndex == etxPos;
            }

            return false;
        }

        public static int ToIntegerCurrency(this decimal value)
        {
            // Rounds half away from zero, e.g. 12.345 becomes 1234.5 and then 1235 cents.
            return (int)Math.Round(value * 100m, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Sign is dropped and digits are left-padded with '0' to minlength, e.g. 5 with minlength
        /// 2 gives the bytes of "05".
        /// </summary>
        public static byte[] ToByteDigits(this int value, int minlength = 0)
        {
            value = Math.Abs(value);
            minlength = Math.Abs(minlength);

            var cmdString = value.ToString();

            if (minlength > 0 & minlength > cmdString.Length)
            {
                cmdString = cmdString.PadLeft(minlength, '0');
            }

            return Encoding.ASCII.GetBytes(cmdString);
        }

        /// <summary>
        /// Checks the last byte against the LRC of every byte before it, STX included; callers
        /// first confirm the frame holds at least four bytes.
        /// </summary>
        public static bool ResponseLRC(this byte[] response)
        {
            byte lrc = SerialCommand.CalculateLRC(response.Take(response.Length - 1).ToArray());
            byte responseLRC = response[response.Length - 1];

            return lrc == responseLRC;
        }

        /// <summary>
        /// Result codes are ASCII digits '1' to '5'; any other byte maps to ERROR.
        /// </summary>
        public static GCCastlesTransactionResult GetResponseResult(byte resultByte)
        {
            var _ret = GCCastlesTransactionResult.ERROR;

            switch (resultByte)
            {
                case (byte)'1':
                    _ret = GCCastlesTransactionResult.SUCCESS;
                    break;
                case (byte)'2':
                    _ret = GCCastlesTransactionResult.DECLINED;
                    break;
                case (byte)'3':
                    _ret = GCCastlesTransactionResult.CANCELLED;
                    break;
                case (byte)'4':
                    _ret = GCCastlesTransactionResult.OFFLINE;
                    break;
                case (byte)'5':
                    _ret = GCCastlesTransactionResult.HEARTBEAT;
                    break;
                default:
                    break;
            }

            return _ret;
        }

        /// <summary>
        /// Decline codes are ASCII digits '1' to '3'; any other byte maps to ERROR.
        /// </summary>
        public static GCCastlesDeclineReason GetDeclineReason(byte declineByte)
        {
            GCCastlesDeclineReason _ret = GCCastlesDeclineReason.ERROR;

            switch (declineByte)
            {
                case (byte)'1':
                    _ret = GCCastlesDeclineReason.INSUFFICIENT_FUNDS;
                    break;
                case (byte)'2':
                    _ret = GCCastlesDeclineReason.ACCOUNT_ERROR;
                    break;
                case (byte)'3':
                    _ret = GCCastlesDeclineReason.CREDIT_DECLINED;
                    break;
            }

            return _ret;
        }
    }
}
