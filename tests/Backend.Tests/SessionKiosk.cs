/*
 * Builds the language, UDP messaging, device, credit handler, temperature, session, alert,
 * fingerprint, middleware, cart and UCB monitor services. It passes them to each other through
 * constructors, registers every UI activity with the session and starts them. Dispose stops the
 * services in the reverse of their start order and then restores the settings recorded by
 * TestSettings. The static helpers seed products, read alert rows and poll conditions for the
 * tests that use this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CreditHandler;
using DatabaseService;
using Discover.Ui.Activities;
using SessionService;
using Xunit;

/// <summary>
/// The services of the session, cart, alert and monitor tests, created, joined and started in
/// App's order; settings given are put back on Dispose.
/// </summary>
sealed class SessionKiosk : IDisposable
{
    /// <summary>
    /// Records the settings changed for this kiosk, so that Dispose can put them back.
    /// </summary>
    private readonly TestSettings changed = new TestSettings();
    public ConfigurationService.ConfigurationService Settings => changed.Settings;
    public readonly DeviceService.DeviceService Devices;
    public readonly CreditHandlerService CreditHandler;
    public readonly ShoppingCartService.ShoppingCartService Cart;
    public readonly UCBMonitorService.UCBMonitorService Board;
    public readonly SessionService.SessionService Session;
    public readonly AlertService.AlertService Alerts;
    public readonly TemperatureMonitorService.TemperatureMonitorService Temperatures;
    private readonly List<Action> stops = new List<Action>();

    public SessionKiosk(params (string Name, string Value)[] settings)
    {
        // The pairs are flattened to alternating names and values: ("A","1"),("B","2") becomes
        // ["A","1","B","2"].
        changed.Set(settings.SelectMany(x => new[] { x.Name, x.Value }).ToArray());
        var language = new LanguageService.LanguageService();
        language.Start();
        var udp = new UdpMessageService.UdpMessageService(Settings);
        udp.Start();
        Devices = new DeviceService.DeviceService(Settings, language);
        CreditHandler = new CreditHandlerService(Devices, Settings);
        Temperatures = new TemperatureMonitorService.TemperatureMonitorService(Devices, Settings);
        Session = new SessionService.SessionService(Settings);
        Alerts = new AlertService.AlertService(Devices, Temperatures, Session, CreditHandler);
        // Devices start before the fingerprint service and before the credit handler gets its
        // client.
        Devices.Start();
        var fingerprints = new FingerprintService.FingerprintService(Settings);
        fingerprints.Start();
        CreditHandler.SetCreditHandlerClient(CreditHandlerClient.Factory(Devices, CreditHandler, Settings));
        CreditHandler.Start();
        // The middleware is only passed to the cart and is never started here; its equipment type
        // is 0.
        var middleware = new MiddlewareService.MiddlewareService(Devices, Temperatures, CreditHandler, Settings, 0);
        Cart = new ShoppingCartService.ShoppingCartService(Settings, middleware, CreditHandler);
        Cart.Start();
        Board = new UCBMonitorService.UCBMonitorService(Devices);
        Board.Start();

        // The idle activity is kept so it can also be set as the session's IdleActivity.
        var idle = new IdleActivity(Session, Devices, CreditHandler, Cart);
        Session.AddActivity(idle);
        Session.AddActivity(new ShoppingActivity(Session, Devices, CreditHandler, Cart));
        Session.AddActivity(new CheckoutActivity(Session, Devices, CreditHandler, Board, Cart, udp, Settings));
        Session.AddActivity(new StoredValueActivity(Session, Devices, CreditHandler, fingerprints));
        Session.AddActivity(new StoredValueCashReloadActivity(Session, Devices, CreditHandler));
        Session.AddActivity(new StoredValueCreditReloadActivity(Session, Devices, CreditHandler));
        Session.AddActivity(new StoredValueRedeemPromoActivity(Session, Devices, CreditHandler));
        Session.AddActivity(new StoredValueRegisterFingerprintActivity(Devices, CreditHandler, fingerprints));
        Session.AddActivity(new StoredValueUnregisterFingerprintActivity(Devices, CreditHandler, fingerprints));
        Session.AddActivity(new SVCRegistrationActivity(Session, Devices, CreditHandler));
        Session.AddActivity(new OperatorMenuActivity());
        Session.AddActivity(new DeviceTestsActivity(Session, Devices));
        // The idle activity is set before Session.Start.
        Session.IdleActivity = idle;
        Session.Start();

        // Alerts and temperatures start after the session and all the activities.
        Alerts.Start();
        Temperatures.Start();
        // The stop actions follow the reverse of the start order: udp, devices, fingerprints,
        // credit handler, cart, board, session, alerts, temperatures.
        stops.AddRange(new Action[] { Temperatures.Stop, Alerts.Stop, Session.Stop, Board.Stop, Cart.Stop, CreditHandler.Stop, fingerprints.Stop, Devices.Stop, udp.Stop });
    }

    public void Dispose()
    {
        // Each stop runs in list order before the settings are restored.
        stops.ForEach(stop => stop());
        changed.Dispose();
    }

    /// <summary>
    /// Appends the first 10 hex digits of a new Guid, so Unique("P") returns 11 characters.
    /// </summary>
    public static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 10);

    /// <summary>
    /// A product saved to the database, with a barcode and slot of its own.
    /// </summary>
    public static Product AddProduct(decimal price, string area = null, bool tempLock = false, int slot = 0)
    {
        using (var db = new EfDbContext())
        {
            // The code and the barcode are both unique per call, so scans and lookups find only
            // this product.
            var product = new Product { Code = Unique("P"), Name = "Test", Price = price, Barcodes = Unique("8"), Area = area, TempLock = tempLock };
            db.Products.Add(product);
            // A slot row is added only when a positive slot is given, active and with a FillDate
            // one hour ahead.
            if (slot > 0)
                db.PlanogramSlots.Add(new PlanogramSlot { SlotNum = slot, ProductCode = product.Code, Active = true, Par = 1, FillDate = DateTime.Now.AddHours(1), Created = DateTime.Now, LastUpdated = DateTime.Now });
            db.SaveChanges();
            return product;
        }
    }

    public static List<Message> AlertsSince(DateTime since)
    {
        using (var db = new EfDbContext())
            return db.Messages.Where(x => x.MessageType == (int)MessageTypes.ALERT && x.MessageTime >= since).ToList();
    }

    public static void WaitFor(Func<bool> done, int seconds = 15)
    {
        // SpinUntil returns false when the time runs out, which fails the Assert; seconds are
        // converted to milliseconds.
        Assert.True(SpinWait.SpinUntil(done, seconds * 1000));
    }
}
