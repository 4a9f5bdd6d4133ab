/*
 * Checks that service and device events become ALERT message rows or raised events. The sources
 * are activity and credit handler alerts, an unknown reader setting and a removed cash box. The
 * UCB monitor's display, keys, vends and door events are checked too, as are the temperature
 * monitor's threshold and area lockout. Each test builds a SessionKiosk with the settings it needs
 * and reads the results through SessionKiosk.AlertsSince or its own handlers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using DatabaseService;
using DeviceService.Devices;
using Xunit;

public class MonitorTests
{
    [Fact]
    public void ActivityDeviceCreditAndBillValidatorEventsBecomeAlertRows()
    {
        // Taken before the kiosk is built, so the alert raised while the devices start is
        // included.
        var since = DateTime.UtcNow;
        // A reader setting that names no reader is reported while the devices start.
        using (var kiosk = new SessionKiosk(("Devices.BillValidatorReader", "AE281U5M"), ("Devices.MagneticStripeReader", "7")))
        {
            // A unique tag, so the expected bodies match only this run's alerts.
            var tag = SessionKiosk.Unique("T");
            kiosk.Session.ActivityAlert("OutOfService", tag);
            kiosk.CreditHandler.OnAuthorizationFailure(tag);
            ((AE281U5M)kiosk.Devices.GetDevice<iBillValidator>()).RemoveCashBox();

            var alerts = SessionKiosk.AlertsSince(since).Select(x => (x.Subject, x.Body)).ToList();
            Assert.Contains(("OutOfService", tag), alerts);
            // The "7" magnetic stripe reader setting matches no reader and is reported with this
            // exact text.
            Assert.Contains(("DeviceAlert", "DeviceAlert - MagneticStripeReader ConfigFailure - Configuration unrecognized 7"), alerts);
            Assert.Contains(("AuthorizationFailure", tag), alerts);
            // The cash box removal alert has an empty body.
            Assert.Contains(("CashBoxRemoved", ""), alerts);
        }
    }

    [Fact]
    public void BoardDisplayIsMirroredKeysAndSellsReachTheBoardDoorEventsAreRaised()
    {
        using (var kiosk = new SessionKiosk())
        {
            var displays = new List<string>();
            var door = new List<string>();
            // Every display change is recorded in order, to compare with the expected sequence.
            kiosk.Board.DisplayChanged += (s, text) => displays.Add(text);
            kiosk.Board.DoorOpened += (s, e) => door.Add("opened");
            kiosk.Board.DoorClosed += (s, e) => door.Add("closed");
            // The concrete MockUCB opens and closes the door and records vends.
            var ucb = (MockUCB)kiosk.Devices.GetDevice<iUCB>();

            kiosk.Board.Key("1");
            kiosk.Board.Key("~");
            kiosk.Board.Sell(12, 1.25m);
            ucb.OpenDoor();
            ucb.CloseDoor();

            // Key "1" shows "SELECT 1", "~" shows "MENU", and Sell(12, 1.25) shows "VEND 12 1.25";
            // the display ends at "SELECT", which is also its current text.
            Assert.Equal(new[] { "SELECT 1", "MENU", "VEND 12 1.25", "SELECT" }, displays);
            Assert.Equal("SELECT", kiosk.Board.Display);
            // Only slot 12 was vended on the board.
            Assert.Equal(new[] { 12 }, ucb.Vends);
            Assert.Equal(new[] { "opened", "closed" }, door);
        }
    }

    [Fact]
    public void TemperatureOverMaxAfterOffsetRaisesThresholdThenLocksTheAreasProducts()
    {
        // A unique area name; the second product gets another area, to show that the lockout
        // reaches only the listed areas.
        var area = SessionKiosk.Unique("Z");
        var product = SessionKiosk.AddProduct(1m, area);
        var other = SessionKiosk.AddProduct(1m, SessionKiosk.Unique("Z"));
        // The area list has a space after the comma, so the listed area must still match. Probe 1
        // has a Max of 40 and an Offset of 2.
        using (var kiosk = new SessionKiosk(("Devices.SensorBoard", "VE1015234"), ("TempLogInterval", "0.01"), ("TempMonitor.1.Max", "40"),
            ("TempMonitor.1.Offset", "2"), ("TempMonitor.1.Shutdown", "0"), ("TempMonitor.1.Areas", "X, " + area)))
        {
            var since = DateTime.UtcNow;
            var exceeded = new ConcurrentQueue<string>();
            var lockouts = new ConcurrentQueue<string>();
            kiosk.Temperatures.TemperatureThresholdExceeded += (s, m) => exceeded.Enqueue(m);
            kiosk.Temperatures.TemperatureLockoutTriggered += (s, m) => lockouts.Enqueue(m);
            var probes = ((VE1015234)kiosk.Devices.GetDevice<iSensorBoard>()).Probes;
            // The probes are changed under a lock on the dictionary. A reading of 38 plus the
            // offset of 2 gives 40, which is not over the maximum of 40, so 1.3 seconds pass with
            // no threshold event.
            lock (probes) probes[1] = 38m;
            System.Threading.Thread.Sleep(1300);
            Assert.Empty(exceeded);
            // 38.5 plus 2 gives 40.5, over the maximum, which must first raise the threshold event
            // and then the lockout.
            lock (probes) probes[1] = 38.5m;
            SessionKiosk.WaitFor(() => lockouts.Any(), 5);

            // The first threshold message reports the offset reading, 40.5, not the raw 38.5.
            Assert.StartsWith("Sensor 1 reads 40.5", exceeded.First());
            using (var db = new EfDbContext())
                Assert.Equal((true, false), (db.Products.Single(x => x.Id == product.Id).TempLock, db.Products.Single(x => x.Id == other.Id).TempLock));
            var alerts = SessionKiosk.AlertsSince(since).Select(x => x.Subject).ToList();
            Assert.Contains("TemperatureThreshold", alerts);
            Assert.Contains("TemperatureLockout", alerts);
        }
    }
}
