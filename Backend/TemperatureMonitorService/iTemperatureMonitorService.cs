using System;
using System.Collections.Generic;

namespace TemperatureMonitorService
{
    /// <summary>
    /// Watches the sensor board against the TempMonitor.N settings.
    /// </summary>
    public interface iTemperatureMonitorService
    {
        event EventHandler<string> TemperatureThresholdExceeded;
        event EventHandler<string> TemperatureLockoutTriggered;

        /// <summary>
        /// A fresh reading of each sensor, by sensor number.
        /// </summary>
        Dictionary<int, decimal?> GetTemperatures();

        void Start();
        void Stop();
    }
}
