using System;

namespace DeviceService.Devices
{
    /// <summary>
    /// Container for the capture result (valid scan or not) with associated FMD data.
    /// </summary>
    public class FingerprintScannerEventArgs : EventArgs
    {
        /// <summary>
        /// Indicates if the captured scan was valid.
        /// </summary>
        public bool IsValidScan { get; set; }

        /// <summary>
        /// Contains the captured FMD data.
        /// </summary>
        public string FmdData { get; set; }
    }
}
