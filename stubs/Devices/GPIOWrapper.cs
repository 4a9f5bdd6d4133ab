// Stand-in for the door switch's GPIO chip library (DoorSwitch/TCA955.dll) behind GPIOWrapper, replacing
// 002's GPIOWrapper.cs in the build. The chip's registers are kept in memory; register 0 holds the inputs,
// which read 0xFE once for each press of the door button (the chip latches the input change until read).
namespace DeviceService.Devices
{
    public class GPIOWrapper
    {
        private static readonly byte[] registers = { 0xFF, 0xFF, 0, 0, 0, 0, 0, 0 };
        private static int presses;
        private bool open;
        private int seen;

        /// <summary>
        /// Sets the chip up as 002's GPIOWrapper does; false when it can't be opened.
        /// </summary>
        public bool Init()
        {
            open = true;
            seen = presses;
            registers[0x06] = 0xFF;
            registers[0x07] = 0x00;
            registers[0x04] = 0x00;
            registers[0x05] = 0x00;
            registers[0x03] = 0xFF;
            return open;
        }

        public void Close()
        {
            open = false;
        }

        /// <summary>
        /// The door button is pressed and released: each open chip's next read of the inputs sees it down.
        /// </summary>
        public static void PressButton()
        {
            lock (registers) presses++;
        }

        public byte GetInputs()
        {
            lock (registers)
            {
                if (!open) return 0;
                if (seen == presses) return registers[0];
                seen = presses;
                return (byte)(registers[0] & 0xFE);
            }
        }
    }
}
