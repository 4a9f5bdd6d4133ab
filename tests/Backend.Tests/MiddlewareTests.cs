/*
 * Runs MiddlewareService against a StandInServer started on a random loopback port. The server
 * reads from a temporary copy of the test data folder. Each test writes its settings to the
 * database and builds the kiosk services with Kiosk. It then starts the middleware and polls with
 * WaitFor until the expected rows, files, events or flags appear, and stops it. The server writes
 * what it receives as JSON files under received/, and its MiddlewareStore provisions kiosks, so
 * the tests check both ends. All tests share one server through the class fixture, so each one
 * uses its own tag, name and Guid-based data to keep its results apart.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ConfigurationService;
using DatabaseService;
using Newtonsoft.Json.Linq;
using StandInServer.Middleware;
using Xunit;

/// <summary>The middleware stand-in on 127.0.0.1, serving a copy of its sample data folder.</summary>
public class MiddlewareServer : IDisposable
{
    /// <summary>
    /// A new folder per fixture, so that tests can rewrite the served files without touching the
    /// build output's data folder.
    /// </summary>
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "middleware-" + Guid.NewGuid().ToString("N"));
    public readonly string Uri;
    public readonly MiddlewareStore Store;
    private readonly Microsoft.AspNetCore.Builder.WebApplication server;

    public MiddlewareServer()
    {
        // Every file under data is copied recursively with its relative path kept, so that
        // products.json, images/ and the other files appear at the same paths inside Folder.
        foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data"), "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(Folder, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "data"), file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        // Random.Next's upper bound is exclusive, so the port falls between 20000 and 39999.
        int port = new Random().Next(20000, 40000);
        Uri = "http://127.0.0.1:" + port;
        // The store works on the same folder the server serves, so provisioning done here is
        // visible to the server.
        Store = new MiddlewareStore(Folder);
        server = StandInServer.Program.Create(port, Folder);
        // Blocking until StartAsync finishes makes the server listen before any test's middleware
        // makes a request.
        server.StartAsync().Wait();
    }

    public void Dispose() => server.StopAsync().Wait();
}

public class MiddlewareTests : IClassFixture<MiddlewareServer>
{
    private readonly MiddlewareServer server;
    /// <summary>
    /// Every Kiosk call writes these settings to the shared database, so the last Kiosk call
    /// decides the URI, key and name.
    /// </summary>
    private readonly ConfigurationService.ConfigurationService settings = new ConfigurationService.ConfigurationService();
    /// <summary>
    /// Kept so that a test can reach the created devices after Start, such as the card reader in
    /// the heartbeat test.
    /// </summary>
    private DeviceService.DeviceService devices;

    public MiddlewareTests(MiddlewareServer server) => this.server = server;

    /// <summary>The kiosk's MiddlewareService created as App creates it, pointed at the stand-in.</summary>
    private MiddlewareService.MiddlewareService Kiosk(string apiKey, string name, int heartbeat = 150, int products = 0)
    {
        // The settings are written before any service below is constructed, so those services see
        // this test's URI, key, name and intervals.
        settings.SaveToDB(SettingNames.MIDDLEWARE_MIDDLEWAREURI, server.Uri, true);
        settings.SaveToDB(SettingNames.MIDDLEWARE_MIDDLEWAREAPIKEY, apiKey, true);
        settings.SaveToDB(SettingNames.NAME, name, true);
        settings.SaveToDB(SettingNames.MIDDLEWARE_MIDDLEWARESENDHEARTBEAT, heartbeat.ToString(), true);
        settings.SaveToDB(SettingNames.MIDDLEWARE_MIDDLEWAREUPDATEPRODUCTS, products.ToString(), true);
        var language = new LanguageService.LanguageService();
        language.Start();
        devices = new DeviceService.DeviceService(settings, language);
        devices.Start();
        var creditHandler = new CreditHandler.CreditHandlerService(devices, settings);
        // The client factory needs the handler, so the handler is created first and then joined to
        // its client.
        creditHandler.SetCreditHandlerClient(CreditHandler.CreditHandlerClient.Factory(devices, creditHandler, settings));
        var temperatures = new TemperatureMonitorService.TemperatureMonitorService(devices, settings);
        // The equipment type matches the OMNIA type used when Provisioned registers a kiosk on the
        // server.
        return new MiddlewareService.MiddlewareService(devices, temperatures, creditHandler, settings, (int)EquipmentTypes.OMNIA);
    }

    /// <summary>
    /// Polls up to 100 times at 100 ms, about 10 seconds. The final Assert also passes a condition
    /// that became true just after the last poll and fails the test on a timeout.
    /// </summary>
    private static void WaitFor(Func<bool> done)
    {
        for (int i = 0; i < 100 && !done(); i++)
            Thread.Sleep(100);
        Assert.True(done());
    }

    /// <summary>
    /// Registers a kiosk with the server under this tag and returns its API key, so the middleware
    /// starts already provisioned.
    /// </summary>
    private string Provisioned(string tag) => server.Store.Provision(tag, (int)EquipmentTypes.OMNIA, "0").ApiKey;

    [Fact]
    public void WithoutAKeyStartProvisionsSavesKeyAndNameAndRestarts()
    {
        // An empty API key sends Start down the self-provisioning path, which ends by raising
        // SoftReboot.
        var middleware = Kiosk("", "unprovisioned");
        bool restarted = false;
        middleware.SoftReboot += (s, e) => restarted = true;
        middleware.Start();
        WaitFor(() => restarted);
        middleware.Stop();

        // The server registered the kiosk under its MAC address as tag. Single requires exactly
        // one such kiosk in this fixture's store.
        var kiosk = server.Store.Kiosks().Single(k => k.Tag == DeviceService.DeviceHelper.GetMacAddress());
        var saved = new ConfigurationService.ConfigurationService();
        Assert.Equal(kiosk.ApiKey, saved.GetValue(SettingNames.MIDDLEWARE_MIDDLEWAREAPIKEY));
        Assert.Equal(kiosk.Name, saved.GetValue(SettingNames.NAME));
        // The activation code the server issued must also be exposed by the middleware.
        Assert.Equal(kiosk.ActivationCode, middleware.ActivationCode);
    }

    [Fact]
    public void DownloadsLandInTheirTables()
    {
        // The server's data gets a product of this run: in the catalogue, a slot, an image, a displayogram selection, a badge.
        string code = "T" + Guid.NewGuid().ToString("N").Substring(0, 8), folder = server.Folder;
        // One random number serves as the slot number, the displayogram position and the
        // advertisement Id, so all three are unique to this run.
        int slot = new Random().Next(1000, 100000);
        var products = JArray.Parse(File.ReadAllText(Path.Combine(folder, "products.json")));
        products.Add(new JObject { ["Code"] = code, ["Name"] = "Test", ["Price"] = 1.25m, ["Barcodes"] = new JArray(code + "1", code + "2") });
        File.WriteAllText(Path.Combine(folder, "products.json"), products.ToString());
        var planogram = JArray.Parse(File.ReadAllText(Path.Combine(folder, "planogram.json")));
        planogram.Add(new JObject { ["ProductCode"] = code, ["SlotNum"] = slot, ["Par"] = 4 });
        File.WriteAllText(Path.Combine(folder, "planogram.json"), planogram.ToString());
        var displayograms = JArray.Parse(File.ReadAllText(Path.Combine(folder, "displayograms.json")));
        ((JArray)displayograms[0]["Selections"]).Add(new JObject { ["Row"] = 9, ["Position"] = slot, ["ProductCode"] = code });
        File.WriteAllText(Path.Combine(folder, "displayograms.json"), displayograms.ToString());
        // The thumbnail file is named after the product code, and its three bytes are checked byte
        // for byte after download.
        File.WriteAllBytes(Path.Combine(folder, "images", code + "_Thumbnail.png"), new byte[] { 9, 8, 7 });
        // A badge line of code and vend limit, whose limit of 7 is asserted at the end.
        File.AppendAllText(Path.Combine(folder, "badges.csv"), code + ",7\n");
        // The kiosk keeps the server's advertisement Ids.
        var advertisements = JArray.Parse(File.ReadAllText(Path.Combine(folder, "advertisements.json")));
        advertisements.Add(new JObject { ["Id"] = slot, ["PlacementType"] = 3, ["Title"] = code });
        File.WriteAllText(Path.Combine(folder, "advertisements.json"), advertisements.ToString());

        // Unlike the default 0, a non-zero product update setting is given here, and this test
        // expects ProductUpdate to fire.
        var middleware = Kiosk(Provisioned("downloads"), "downloads", products: 3600);
        int productUpdates = 0, advertisementUpdates = 0;
        middleware.ProductUpdate += (s, e) => productUpdates++;
        middleware.AdvertisementUpdate += (s, e) => advertisementUpdates++;
        middleware.Start();
        // The wait covers the data that lands last: the image linked to a data file, the badge,
        // the selection and a data file Id from the sample data.
        WaitFor(() =>
        {
            using (var db = new EfDbContext())
                return advertisementUpdates > 0 && db.ProductImages.Count(i => i.ProductCode == code && i.DataFileId != null) == 1 && db.Badges.Count(b => b.BadgeNum == code) == 1
                    && db.DisplayogramSelections.Count(d => d.ProductCode == code) == 1 && db.DataFiles.Count(f => f.Id == "6f1c1f8e-8a43-4c1e-9a53-3f1f2a9b0a02") == 1;
        });
        middleware.Stop();

        using (var db = new EfDbContext())
        {
            // Equal sorted code lists mean the products table holds exactly the catalogue's codes,
            // with nothing extra and nothing missing.
            Assert.Equal(products.Select(p => (string)p["Code"]).OrderBy(c => c), db.Products.Select(p => p.Code).OrderBy(c => c).ToArray());
            // The barcode array is stored as one comma-joined string.
            Assert.Equal(code + "1," + code + "2", db.Products.Single(p => p.Code == code).Barcodes);
            // The downloaded slot is stored with Active false.
            Assert.Equal(code, db.PlanogramSlots.Single(p => p.SlotNum == slot && !p.Active).ProductCode);
            Assert.Equal(new byte[] { 9, 8, 7 }, db.ProductImages.Include("DataFile").Single(i => i.ProductCode == code).DataFile.Data);
            // The count includes the selection added above.
            Assert.Equal(3, db.Displayograms.Include("Selections").Single(d => d.Days == "MTWTFSS").Selections.Count);
            Assert.Equal(AdvertisementTypes.Marquee, db.Advertisements.Include("DataFile").Single(a => a.Id == 1).AdvertisementType);
            Assert.Equal(code, db.Advertisements.Single(a => a.Id == slot).Title);
            Assert.Equal(7, db.Badges.Single(b => b.BadgeNum == code).VendLimit);
        }
        Assert.True(productUpdates > 0);
    }

    [Fact]
    public void UnprocessedRecordsArePostedAndStampedProcessed()
    {
        // One id serves as the transaction id of the sale, reload and bill and as a message
        // subject or body, so the queries below find only this run's records.
        string id = Guid.NewGuid().ToString("N"), attachment = Guid.NewGuid().ToString();
        using (var db = new EfDbContext())
        {
            db.Sales.Add(new Sale { TransactionId = id, TransactionDate = DateTime.Now, GrandTotal = 4.5m, PaymentTypeId = PaymentType.CASH, SaleItems = new[] { new SaleItem { ProductCode = "1001", Quantity = 3, Price = 1.5m } }.ToList() });
            db.Reloads.Add(new Reload { TransactionId = id, TransactionDate = DateTime.Now, ReloadAmount = 20m });
            // The fixed CollectionDate is what the server later sees as the cash record's
            // TransactionId (see the cash assertion).
            db.Bills.Add(new Bill { TransactionId = id, AcceptedDate = DateTime.Now, Denomination = 5m, CollectionDate = new DateTime(2020, 1, 2, 3, 4, 5) });
            db.DataFiles.Add(new DataFile { Id = attachment, Data = new byte[] { 1, 2, 3 }, Created = DateTime.Now, LastAccessed = DateTime.Now });
            db.SaveChanges();
        }
        // A session info message whose attachment names the DataFile just saved; it is expected in
        // the server's events with the file's data.
        MessageExtension.CreateNew(MessageTypes.SITESESSION_INFO, string.Empty, id, null, null, attachment);
        // The receipt's sale has quantity 2 and the stored sale has quantity 3, so the assertions
        // can tell which copy was uploaded.
        MessageExtension.CreateNew(MessageTypes.RECEIPTEMAIL, "customer@example.com", id, "", new Sale { TransactionId = id, TransactionDate = new DateTime(2021, 2, 3), SaleItems = new[] { new SaleItem { ProductCode = "1001", Quantity = 2 } }.ToList() }, "");
        MessageExtension.CreateNew(MessageTypes.Alert, null, "DoorOpened", id);
        var middleware = Kiosk(Provisioned("uploads"), "uploads");
        middleware.Start();
        WaitFor(() =>
        {
            // Done when all three tables carry a ProcessedDate, no message mentioning the id is
            // unprocessed, and the metadata file has arrived.
            using (var db = new EfDbContext())
                return db.Sales.Single(s => s.TransactionId == id).ProcessedDate != null && db.Reloads.Single(s => s.TransactionId == id).ProcessedDate != null
                    && db.Bills.Single(s => s.TransactionId == id).ProcessedDate != null && db.Messages.Count(m => (m.Subject == id || m.Body == id) && m.ProcessedDate == null) == 0
                    && File.Exists(Path.Combine(server.Folder, "received", "uploads", "MetadataUpdate.json"));
        });
        middleware.Stop();

        // Reads the JSON array the server recorded for one kind of upload from this kiosk.
        JArray Received(string kind) => JArray.Parse(File.ReadAllText(Path.Combine(server.Folder, "received", "uploads", kind + ".json")));
        Assert.Equal(3, (int)Received("sales").Single(s => (string)s["TransactionId"] == id)["SaleItems"][0]["Quantity"]);
        Assert.Contains(Received("reloads"), r => (string)r["TransactionId"] == id);
        // The DateTimeOffset constructor treats the unspecified-kind date as local time, so the
        // expected Unix seconds depend on the machine's time zone, in step with the kiosk's own
        // conversion.
        Assert.Contains(Received("cash"), c => (string)c["TransactionId"] == new DateTimeOffset(new DateTime(2020, 1, 2, 3, 4, 5)).ToUnixTimeSeconds().ToString());
        Assert.Contains(Received("messages"), m => (string)m["Body"] == id && (int)m["MessageType"] == (int)MessageTypes.Alert);
        var receipt = Received("messages").Single(m => (string)m["Subject"] == id)["Sale"];
        Assert.Equal(2, (int)receipt["SaleItems"][0]["Quantity"]);
        // The receipt's sale date arrives as TransactionDateOffset, whose DateTime part must be
        // the original date.
        Assert.Equal(new DateTime(2021, 2, 3), ((DateTimeOffset)receipt["TransactionDateOffset"]).DateTime);
        // The attachment's bytes arrive as a string in the event's Attachments array.
        Assert.Equal("AQID", (string)Received("events").Single(e => (string)e["Subject"] == id)["Attachments"][0]["Data"]);
        Assert.Equal(DeviceService.DeviceHelper.GetMacAddress(), (string)Received("MetadataUpdate")[0]["MacAddress"]);
    }

    [Fact]
    public void HeartbeatCommandsReachTheirHandlers()
    {
        Directory.CreateDirectory(Path.Combine(server.Folder, "commands"));
        // Four commands, one per line, for the server to hand out on heartbeats.
        File.WriteAllLines(Path.Combine(server.Folder, "commands", "heartbeats.txt"), new[] { "SoftReboot", "HardReboot", "ResetTerminal", "DataSync" });
        File.WriteAllText(Path.Combine(server.Folder, "weather.json"), "{\"Icon\":\"01d\",\"Temperature\":1}");
        // A heartbeat setting of 1, against the default 150, so the four commands are fetched
        // quickly.
        var middleware = Kiosk(Provisioned("heartbeats"), "heartbeats", heartbeat: 1);
        bool soft = false, hard = false, products = false;
        middleware.SoftReboot += (s, e) => soft = true;
        middleware.Reboot += (s, e) => hard = true;
        middleware.ProductUpdate += (s, e) => products = true;
        middleware.Start();
        // The first weather fetch reads a temperature of 1.
        WaitFor(() => middleware.Weather != null);
        // The data sync fetches the weather again.
        File.WriteAllText(Path.Combine(server.Folder, "weather.json"), "{\"Icon\":\"01d\",\"Temperature\":2}");
        // The DataSync command must raise ProductUpdate and fetch the weather again, now reading
        // 2.
        WaitFor(() => products && middleware.Weather.Temperature == 2);
        middleware.Stop();
        Assert.True(soft && hard);
        // Across the four commands, the card reader must have been rebooted exactly once.
        Assert.Equal(1, ((DeviceService.Devices.IngenicoUC285)devices.GetDevice<DeviceService.Devices.iCardReader>()).Reboots);
        // The server must have recorded four heartbeats whose Command field is a string, one for
        // each queued command.
        Assert.Equal(4, JArray.Parse(File.ReadAllText(Path.Combine(server.Folder, "received", "heartbeats", "heartbeats.json"))).Count(h => h["Command"].Type == JTokenType.String));
    }

    [Fact]
    public void WeatherReachesTheTimeAndWeatherBar()
    {
        // A random value between -30 and 39, so that a weather reading left from another test
        // won't pass.
        int temperature = new Random().Next(-30, 40);
        File.WriteAllText(Path.Combine(server.Folder, "weather.json"), "{\"Icon\":\"10n\",\"Temperature\":" + temperature + "}");
        var middleware = Kiosk(Provisioned("weather"), "weather");
        middleware.Start();
        WaitFor(() => middleware.Weather != null);
        middleware.Stop();
        Assert.Equal(temperature, middleware.Weather.Temperature);
        Assert.Equal("10n", middleware.Weather.Icon);
    }

    [Fact]
    public void ARejectedKeyStopsTheWorkers()
    {
        // The key was never provisioned, so the server rejects it.
        var middleware = Kiosk("not-a-key", "rejected");
        middleware.Start();
        WaitFor(() => middleware.Unauthorized);
        // Gives any worker still running time to send something before the checks below.
        Thread.Sleep(500);
        // No heartbeat was ever recorded, and the server has no received folder for this kiosk.
        Assert.Equal(DateTime.MinValue, middleware.LastHeartbeat);
        Assert.False(Directory.Exists(Path.Combine(server.Folder, "received", "rejected")));
    }
}
