/*
 * Polls the sensor board through the device service, once at Start and then on each timer tick,
 * and compares each reading with that sensor's configured limits. exceededSince carries each
 * sensor's over-limit start time from one poll to the next, so the lockout can measure how long a
 * sensor has stayed hot. A lockout sets TempLock on products in the database. Stop only detaches
 * and stops the timer, and Start must run first for it to have any effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using ConfigurationService;
using DatabaseService;
using DeviceService;
using DeviceService.Devices;
using NLog;

namespace TemperatureMonitorService
{
    /// <summary>
    /// Reads the sensor board at Start and every TempLogInterval minutes. For sensor N, a reading
    /// plus TempMonitor.N.Offset above TempMonitor.N.Max raises TemperatureThresholdExceeded; held
    /// above it for TempMonitor.N.Shutdown minutes, it locks the products whose Area is listed in
    /// TempMonitor.N.Areas (comma-separated) and raises TemperatureLockoutTriggered. A sensor
    /// without Max, or without Shutdown for the lockout, is not checked.
    /// </summary>
    public class TemperatureMonitorService : iTemperatureMonitorService
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly iDeviceService deviceService;
        private readonly iConfigurationService configurationService;
        /// <summary>
        /// Maps a sensor number to the local time of the first over-limit reading in its current
        /// run; the entry is removed as soon as a reading is at or below Max, or when Max is unset.
        /// </summary>
        private readonly Dictionary<int, DateTime> exceededSince = new Dictionary<int, DateTime>();
        private Timer timer;

        public event EventHandler<string> TemperatureThresholdExceeded;
        public event EventHandler<string> TemperatureLockoutTriggered;

        public TemperatureMonitorService(iDeviceService deviceService, iConfigurationService configurationService)
        {
            this.deviceService = deviceService;
            this.configurationService = configurationService;
        }

        public void Start()
        {
            // The interval is in minutes and defaults to 15, so the timer period is 15 × 60,000 =
            // 900,000 ms.
            timer = new Timer(TimeSpan.FromMinutes(configurationService.GetValue("TempLogInterval", 15.0)).TotalMilliseconds);
            timer.Elapsed += Timer_Elapsed;
            timer.Start();
            // Checks once right away so the first reading does not wait a whole interval.
            CheckTemperatures();
        }

        public void Stop()
        {
            // Stop before Start leaves timer null, and this guard skips it.
            if (timer != null)
            {
                timer.Elapsed -= Timer_Elapsed;
                timer.Stop();
            }
        }

        public Dictionary<int, decimal?> GetTemperatures()
        {
            // The board fills the empty dictionary it is handed, by sensor number; a sensor with
            // no reading holds null.
            return deviceService.GetDevice<iSensorBoard>().GetTemperatures(new Dictionary<int, decimal?>());
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            CheckTemperatures();
        }

        private void CheckTemperatures()
        {
            try
            {
                // Null readings are skipped, so their exceededSince entry stays as it was.
                foreach (var reading in GetTemperatures().Where(x => x.Value.HasValue))
                {
                    string monitor = "TempMonitor." + reading.Key + ".";
                    decimal? max = configurationService.GetValue<decimal?>(monitor + "Max", null);
                    // The offset is added before the comparison: a reading of 38 with Offset 2
                    // against Max 39 gives 40, which is over the limit.
                    decimal temperature = reading.Value.Value + configurationService.GetValue(monitor + "Offset", 0M);
                    if (!max.HasValue || temperature <= max.Value)
                    {
                        exceededSince.Remove(reading.Key);
                        continue;
                    }

                    // Only the first over-limit reading sets the start time; later readings keep
                    // it, so the time over the limit keeps adding up.
                    if (!exceededSince.ContainsKey(reading.Key))
                    {
                        exceededSince[reading.Key] = DateTime.Now;
                    }
                    string message = $"Sensor {reading.Key} reads {temperature}°F, above the maximum of {max}°F";
                    logger.Warn(message);
                    // The warning fires on every poll while the sensor is over the limit, not only
                    // on the first one.
                    TemperatureThresholdExceeded?.Invoke(this, message);

                    int? shutdown = configurationService.GetValue<int?>(monitor + "Shutdown", null);
                    // The lockout is checked only on a poll: a sensor first over at 10:00, with
                    // Shutdown 30 and a 15-minute interval, is not locked at 10:15 (15 minutes)
                    // but is locked at 10:30 (30 ≥ 30).
                    if (shutdown.HasValue && DateTime.Now - exceededSince[reading.Key] >= TimeSpan.FromMinutes(shutdown.Value))
                    {
                        var areas = (configurationService.GetValue(monitor + "Areas") ?? String.Empty).Split(',').Select(x => x.Trim()).ToList();
                        using (var db = new EfDbContext())
                        {
                            // Already-locked products are excluded, so later polls find none and
                            // do not raise the lockout event again.
                            var products = db.Products.Where(x => areas.Contains(x.Area) && !x.TempLock).ToList();
                            if (products.Any())
                            {
                                products.ForEach(x => x.TempLock = true);
                                db.SaveChanges();
                                TemperatureLockoutTriggered?.Invoke(this, message + $" for {shutdown} minutes; locked {products.Count} products of areas {String.Join(",", areas)}");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any device, configuration or database error ends this pass, skipping the
                // remaining sensors, but the timer keeps polling.
                logger.Error(ex, "TemperatureMonitorService - An exception was thrown while checking temperatures");
            }
        }
    }
}
