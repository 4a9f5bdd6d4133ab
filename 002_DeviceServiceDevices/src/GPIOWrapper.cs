/*
 * Calls a native library through P/Invoke to drive a GPIO device. Init opens the device and writes
 * a fixed byte to indexes 6, 7, 4, 5 and 3 in turn. GetInputs reads index 0, and Close shuts the
 * device.
 */
using NLog;
using System.Runtime.InteropServices;

namespace DeviceService.Devices {
    public class GPIOWrapper {

        [DllImport("DoorSwitch/TCA955.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool TCA955_Open();

        [DllImport("DoorSwitch/TCA955.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool TCA955_Close();

        [DllImport("DoorSwitch/TCA955.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool TCA955_Write(byte index, ref byte data);

        [DllImport("DoorSwitch/TCA955.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool TCA955_Read(byte index, ref byte data);


        /// <summary>
        /// Returns false if opening fails, and then nothing is written. Otherwise it returns the
        /// result of the last write only, because each write overwrites the earlier result.
        /// </summary>
        public bool Init() {
            bool status = false;
            byte data = 0x00;
            if (Enabled()) {
                byte port = 0x06;
                data = 0xFF;
                status = TCA955_Write(port, ref data);
                port = 0x07;
                data = 0x00;
                status = TCA955_Write(port, ref data);
                port = 0x04;
                data = 0x00;
                status = TCA955_Write(port, ref data);
                port = 0x05;
                data = 0x00;
                status = TCA955_Write(port, ref data);
                port = 0x03;
                data = 0xFF;
                status = TCA955_Write(port, ref data);
            }

            return status;

        }
        public void Close() {
            TCA955_Close();
        }
        private bool Enabled() {
            // This call opens the device, and Init relies on it for that.
            return TCA955_Open();
        }

        public byte GetInputs() {
            byte input = 0;
            // The read's success flag is ignored. input starts at 0, which is returned if the call
            // leaves it unchanged.
            TCA955_Read(0X00, ref input);
            return input;
        }
    }
}
