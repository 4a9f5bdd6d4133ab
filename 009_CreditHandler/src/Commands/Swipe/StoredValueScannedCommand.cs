/*
 * Sends the scanned card number to the terminal as a BCD-packed frame and completes on the
 * terminal's one-byte reply. The constructor pairs the card characters, reads each pair as one hex
 * byte, and prefixes the pairs with their count. It then puts a header and a length byte in front,
 * closes the frame with 0x03, and appends an LRC. SetResponse treats ACK as success and any other
 * single byte as failure.
 */
using NLog;
using System.Collections.Generic;
using System.Linq;

namespace CreditHandler.Commands.Swipe
{
    public class StoredValueScannedCommand : DeviceService.Helpers.SerialCommand, DeviceService.Helpers.iSerialCommand
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public StoredValueScannedCommand(string storedValueCardNumber)
        {
            timeout = 2000;
            var baseArray = new byte[] { 0x02, 0x02, 0x03, 0x00, 0x00 };
            command = new byte[] { 0x00, 0xa6, 0x00, 0x00, 0x00, 0x0b, 0xdf, 0x74 };
            var pairs = new List<string>();
            var passed = 0;
            char previous = char.MinValue;

            // Characters are paired in order. An even position is stored in previous, and the next
            // odd position closes the pair. With an odd length, the last character is dropped. For
            // example, "12345" gives "12" and "34".
            foreach (char cardChar in storedValueCardNumber)
            {
                if(passed % 2 == 1)
                {
                    pairs.Add(new string(new char[] { previous, cardChar }));
                } 
                else
                {
                    previous = cardChar;
                }
                passed++;
            }

            // The pair count's decimal digits are read as hex. For example, 10 pairs gives 0x10
            // and 3 pairs gives 0x03.
            var cardNumberCountArray = new byte[] { (byte) int.Parse(pairs.Count.ToString(), System.Globalization.NumberStyles.HexNumber) };
            command = command.Concat(cardNumberCountArray).ToArray();

            foreach(var chars in pairs)
            {
                var charHex = int.Parse(chars, System.Globalization.NumberStyles.HexNumber);
                // Each two-character pair becomes one byte: "12" gives 0x12. A character that is
                // not a hex digit makes int.Parse throw a FormatException.
                var charsArray = new byte[] { (byte)int.Parse(chars.ToString(), System.Globalization.NumberStyles.HexNumber) };
                command = command.Concat(charsArray).ToArray();
            }

            // The length byte counts the payload only, before the 0x03 terminator is added. For
            // example, "123456" gives 8 fixed bytes, one count byte and 3 pair bytes, for a length
            // of 0x0C.
            var commandLengthArray = new byte[] { (byte) command.Length };
            baseArray = baseArray.Concat(commandLengthArray).ToArray();

            command = command.Concat(new byte[] { 0x03 }).ToArray();
            command = baseArray.Concat(command).ToArray();

            // The LRC covers everything after the leading 0x02, including the 0x03, and becomes
            // the last byte.
            var lrcArray = new byte[] { DeviceService.Helpers.SerialCommand.CalculateLRC(command.Skip(1).Take(command.Length - 1).ToArray()) };
            command = command.Concat(lrcArray).ToArray();

            
            DeviceService.Helpers.SerialCommandRunner.PrintByteArray(command);

        }

        /// <summary>
        /// Only single-byte chunks are acted on. Longer chunks are ignored, so the command finishes
        /// on the ACK or NAK byte alone.
        /// </summary>
        public override void SetResponse(byte[] response)
        {
            if (response.Length == 1)
            {
                if (response[0] == ACK)
                {
                    Complete(true);
                }
                else
                {
                    logger.Error("Problem with Stored Value Scanned command, transmission failed");
                    Complete(false);
                }
                return;
            }
        }
    }
}
