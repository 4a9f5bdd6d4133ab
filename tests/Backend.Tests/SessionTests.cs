/*
 * Drives SessionService through a SessionKiosk. One test covers the idle and session countdowns,
 * their warnings and the timeout alert. Another covers barcode scans routed from idle to shopping,
 * with unknown and temperature-locked products reported. A third covers the operator menu ending
 * the customer session before the device tests report a result for each device event.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DeviceService.Devices;
using Discover.Ui.Activities;
using Xunit;

public class SessionTests
{
    [Fact]
    public void IdleCountdownRaisesIdleTimeoutSessionCountdownWarnsThenTimesOutToIdle()
    {
        // A session timeout of 3 and a screen saver timeout of 1, so both countdowns finish within
        // a few seconds.
        using (var kiosk = new SessionKiosk(("Session.Timeout", "3"), ("ScreenSaverTimeout", "1")))
        {
            var since = DateTime.UtcNow;
            int idleTimeouts = 0, timeouts = 0;
            var warnings = new ConcurrentQueue<int>();
            kiosk.Session.SessionIdleTimeout += (s, e) => idleTimeouts++;
            kiosk.Session.SessionTimeoutWarning += (s, seconds) => warnings.Enqueue(seconds);
            kiosk.Session.SessionTimeout += (s, e) => timeouts++;
            // Resetting the activities starts the idle countdown, whose timeout must fire within 3
            // seconds.
            kiosk.Session.ResetActivities();
            SessionKiosk.WaitFor(() => idleTimeouts == 1, 3);

            var shopping = kiosk.Session.GetActivity<iShoppingActivity>();
            // Adding an item starts a customer session, whose counter is awaited until it reaches
            // 1.
            shopping.AddItem(SessionKiosk.AddProduct(1m), null, 0);
            SessionKiosk.WaitFor(() => kiosk.Session.CurrentSessionCounter == 1, 3);
            // Detected activity must restart the countdown, raising the counter back to at least
            // 2.
            kiosk.Session.ActivityDetected(this, "touch");
            Assert.True(kiosk.Session.CurrentSessionCounter >= 2);
            SessionKiosk.WaitFor(() => timeouts == 1 && kiosk.Session.IdleActivity.IsFocused, 6);

            // Warnings 2 and 1 arrive once before the touch and once after it, which shows that
            // the touch restarted the countdown.
            Assert.Equal(new[] { 2, 1, 2, 1 }, warnings);
            Assert.False(shopping.IsFocused);
            // The timeout empties the cart and returns focus to idle.
            Assert.Empty(kiosk.Cart.GetShoppingCart());
            Assert.Contains(SessionKiosk.AlertsSince(since), a => a.Subject == "SessionTimeout");
        }
    }

    [Fact]
    public void ScanAtIdleFillsTheCartAndFocusesShoppingUnknownAndLockedProductsAreReported()
    {
        // Products are saved before the kiosk starts; one of them is temperature-locked.
        var product = SessionKiosk.AddProduct(1.5m);
        var locked = SessionKiosk.AddProduct(2m, tempLock: true);
        using (var kiosk = new SessionKiosk())
        {
            var detected = new ConcurrentQueue<string>();
            kiosk.Session.SessionActivityDetected += (s, message) => detected.Enqueue(message);
            var scanner = kiosk.Devices.GetDevice<iBarcodeScanner>();

            scanner.ScanBarcode(product.Barcodes);
            Assert.True(kiosk.Session.GetActivity<iShoppingActivity>(false).IsFocused);
            Assert.False(kiosk.Session.IdleActivity.IsFocused);
            // This barcode matches no product, and the service reports it as invalid.
            scanner.ScanBarcode("0000000");
            scanner.ScanBarcode(locked.Barcodes);

            // Only the first product reaches the cart, since the unknown and the locked scans add
            // nothing.
            Assert.Equal(product.Code, kiosk.Cart.GetShoppingCart().Single().Product.Code);
            Assert.Contains(detected, m => m.EndsWith("Invalid Barcode Scanned"));
            Assert.Contains(detected, m => m.Contains("ProductTempLocked"));
        }
    }

    [Fact]
    public void OperatorMenuStopsTheCustomerSessionAndDeviceTestsReportEachDevice()
    {
        using (var kiosk = new SessionKiosk(("Devices.BillValidatorReader", "AE281U5M"), ("Devices.SensorBoard", "VE1015234")))
        {
            var shopping = kiosk.Session.GetActivity<iShoppingActivity>();
            // Opening the shopping activity starts a session counter.
            Assert.True(kiosk.Session.CurrentSessionCounter > 0);
            kiosk.Session.GetActivity<iOperatorMenuActivity>();
            // Opening the operator menu sets the counter to 0 and removes focus from shopping.
            Assert.Equal(0, kiosk.Session.CurrentSessionCounter);
            Assert.False(shopping.IsFocused);

            var results = new ConcurrentQueue<DeviceTestResult>();
            var tests = kiosk.Session.GetActivity<iDeviceTestsActivity>();
            tests.TestPerformed += (s, result) => results.Enqueue(result);
            // Four device events, from the scanner, card reader, bill validator and fingerprint
            // scanner, each expected to produce one result.
            kiosk.Devices.GetDevice<iBarcodeScanner>().ScanBarcode("12345");
            ((IngenicoUC285)kiosk.Devices.GetDevice<iCardReader>()).Swipe("%B4055011111111111^TEST/CARD^1812101?;4055011111111111=18121010000000?");
            ((AE281U5M)kiosk.Devices.GetDevice<iBillValidator>()).InsertBill(5);
            ((MockFingerprintScanner)kiosk.Devices.GetDevice<iFingerprintScanner>()).OnFingerprintScanned(new DPUruNet.Fmd(new byte[] { 1, 2 }));
            ((VE1015234)kiosk.Devices.GetDevice<iSensorBoard>()).Probes[1] = 38m;
            // A sensor board refresh and a button press after 2.6 seconds give the two sensor
            // results, making six in all.
            tests.RefreshSensorBoard();
            Thread.Sleep(2600);
            GPIOWrapper.PressButton();
            SessionKiosk.WaitFor(() => results.Count == 6, 5);

            Assert.Equal(new[] { typeof(iBarcodeScanner), typeof(iCardReader), typeof(iBillValidator), typeof(iFingerprintScanner) }, results.Take(4).Select(x => x.DeviceType));
            // Each of the first four results carries true as its second element.
            Assert.All(results.Take(4), x => Assert.True((bool)x.Results[1]));
            var sensorResults = results.Skip(4).Select(x => x.Results).ToList();
            // Every sensor result ends with a map showing probe 1 at "38°F".
            Assert.All(sensorResults, x => Assert.Equal("38°F", ((Dictionary<int, string>)x.Last())[1]));
            // At least one sensor result has "OPENED" as its first element.
            Assert.Contains(sensorResults, x => x[0] as string == "OPENED");
            Thread.Sleep(1100);
            // A second press, after a further 1.1 seconds, must add a seventh result.
            GPIOWrapper.PressButton();
            SessionKiosk.WaitFor(() => results.Count == 7, 3);
        }
    }
}
