using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace DeviceService
{
    /// <summary>
    /// Hands out the kiosk's devices, one per device interface, and reports device faults.
    /// </summary>
    public interface iDeviceService
    {
        event EventHandler<string> DeviceAlert;
        T GetDevice<T>();
        string CreateDeviceServiceAlert(string type, string message);
        void Start();
        void Stop();
    }

    public static class DeviceHelper
    {
        /// <summary>
        /// The MAC address of the first network interface that is up, not the loopback.
        /// </summary>
        public static string GetMacAddress()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => n.GetPhysicalAddress().ToString())
                .FirstOrDefault(a => a.Length > 0) ?? string.Empty;
        }

        /// <summary>
        /// The remote-support ID from the registry; 0 (shown as "Not Installed") where it can't be read.
        /// </summary>
        public static long GetTeamViewerId()
        {
            if (!OperatingSystem.IsWindows())
                return 0;
            foreach (var path in new[] { @"SOFTWARE\TeamViewer", @"SOFTWARE\WOW6432Node\TeamViewer" })
            {
                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path))
                {
                    var value = key?.GetValue("ClientID");
                    if (value != null)
                        return Convert.ToInt64(value);
                }
            }
            return 0;
        }
    }
}
