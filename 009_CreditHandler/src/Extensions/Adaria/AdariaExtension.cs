/*
 * Checks byte-array frames. ResponseComplete needs at least six bytes with 0x03 second to last.
 * ResponseLRC compares the last byte with the LRC of the bytes between the first and last.
 */
using NLog;
using System.Linq;

namespace CreditHandler.Extensions.Adaria
{
    public static class AdariaExtension
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public static bool ResponseComplete(this byte[] response)
        {
            if (response == null || response.Length < 6 || response[response.Length - 2] != 0x03)
                return false;
            return true;
        }

        public static bool ResponseLRC(this byte[] response)
        {
            // Call this only after ResponseComplete. On an empty array, indexing the last byte
            // throws.
            var calculatedLRC = DeviceService.Helpers.SerialCommand.CalculateLRC(response.Skip(1).Take(response.Length - 2).ToArray());
            var lrc = response[response.Length - 1];
            return calculatedLRC == lrc;
        }
    }
}
