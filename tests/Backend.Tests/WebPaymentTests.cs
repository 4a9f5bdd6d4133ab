/*
 * PaymentServers is an xUnit class fixture: one instance serves every test in WebPaymentTests. It
 * writes account JSON into a new temp folder, starts the local payment server on two free loopback
 * ports (HTTP and HTTPS), and trusts its gateway certificate in the current user's root store;
 * Dispose undoes both. Each test points client URLs and tokens at those ports through
 * TestSettings, starts the credit handler and polls each submitted DTO. The expected balances
 * follow from the seeded JSON.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using ConfigurationService;
using CreditHandler;
using DatabaseService;
using DeviceService.Devices;
using Microsoft.AspNetCore.Builder;
using Xunit;

/// <summary>The stand-in payment servers on 127.0.0.1 at free ports, with the tests' accounts, and their gateway certificate trusted.</summary>
public class PaymentServers : IDisposable
{
    public int Port { get; } = FreePort();
    public int HttpsPort { get; } = FreePort();
    private readonly WebApplication server;
    public X509Certificate2 Certificate { get; }

    public PaymentServers()
    {
        string folder = Directory.CreateTempSubdirectory("payments").FullName;
        // Stored-value accounts start at 25 and the promo code adds 5. The Heartland test uses
        // account 11 and the Castles test uses 12, so their balances don't depend on test order.
        File.WriteAllText(Path.Combine(folder, "storedvalue.json"), """{ "Token": "sv-key", "Accounts": { "62772200000011": { "Balance": 25 }, "62772200000012": { "Balance": 25 } }, "Promotions": { "WELCOME5": 5 } }""");
        // Cash-card accounts start at 20; VE…21 is used by the Heartland test and VE…22 by the
        // VeCashCard test.
        File.WriteAllText(Path.Combine(folder, "cashcard.json"), """{ "Token": "cc-token", "Accounts": { "VE0000000021": { "Balance": 20 }, "VE0000000022": { "Balance": 20 } } }""");
        // The OneCard inquiry expects 20, the sum of this account's Balance 15 and Credit 5. The
        // operator and PIN match the OneCard test's settings.
        File.WriteAllText(Path.Combine(folder, "onecard.json"), """{ "Token": "dev-key", "Operators": { "kiosk": "1234" }, "Accounts": { "6277000000000031": { "Balance": 15, "Credit": 5 } } }""");
        File.WriteAllText(Path.Combine(folder, "elbenex.json"), """
            { "Terminals": [ { "SerialNumber": "SWIPE01", "Username": "kiosk", "Password": "old", "PasswordChanged": "2020-01-01T00:00:00" },
                             { "SerialNumber": "ECOM01", "Username": "kiosk", "Password": "ecom" } ],
              "Cards": [ { "CardNumber": "6396210000000011", "CardId": 11, "ConsumerId": 501, "SecurityCode": "11", "Balance": 2500 },
                         { "CardNumber": "6396210000000012", "CardId": 12, "SecurityCode": "12" },
                         { "CardNumber": "6396210000000013", "CardId": 13, "SecurityCode": "13" } ],
              "Consumers": [ { "ConsumerId": 501, "Username": "pat@example.com", "Password": "pat-secret" } ] }
            """);
        File.WriteAllText(Path.Combine(folder, "lynx.json"), """{ "Operators": { "kiosk": "lynx" }, "Accounts": { "5400000000000021": { "Balance": 12.50 } } }""");
        server = StandInServer.Program.Create(Port, folder, HttpsPort);
        // Blocks until the server is listening, so tests can call it right away.
        server.StartAsync().Wait();
        Certificate = StandInServer.Payments.CardGateway.Certificate(folder);
        using var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadWrite);
        // Trusting the certificate lets the HTTPS gateway URL pass certificate validation in the
        // Heartland client.
        store.Add(Certificate);
    }

    public void Dispose()
    {
        using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
        {
            store.Open(OpenFlags.ReadWrite);
            // Removes the same certificate object the constructor added.
            store.Remove(Certificate);
        }
        server.StopAsync().Wait();
    }

    private static int FreePort()
    {
        // Port 0 makes the OS pick a free loopback port, and the listener is stopped so the server
        // can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}

/// <summary>
/// The fixture comes in through the constructor; IDisposable runs after each test to stop the
/// handler and restore settings.
/// </summary>
public class WebPaymentTests : IClassFixture<PaymentServers>, IDisposable
{
    private readonly TestSettings changed = new TestSettings();
    private ConfigurationService.ConfigurationService settings => changed.Settings;
    private readonly PaymentServers servers;
    private CreditHandlerService creditHandler;
    private DeviceService.DeviceService devices;
    /// <summary>
    /// The one card swipe used for every credit purchase, reversal and card-paid reload in these
    /// tests.
    /// </summary>
    private static readonly CardData Visa = new CardData { Track2 = ";4111111111111111=3012101?", Track2Masked = ";4111111111111111=3012" };

    public WebPaymentTests(PaymentServers servers) => this.servers = servers;

    /// <summary>Points the kiosk at the stand-ins and starts the credit handler with the given client as App joins it.</summary>
    private CreditHandlerService Start(string client, params string[] nameValues)
    {
        // The cash-card prefix VE is what makes IsBarcodePayment accept VE0000000021. The caller's
        // pairs are appended after these, so any repeat overrides them.
        var all = new[] { SettingNames.CREDITHANDLER_CLIENT, client,
            SettingNames.CREDITHANDLER_HEARTLAND_URI, $"https://127.0.0.1:{servers.HttpsPort}/heartland/gateway",
            SettingNames.CREDITHANDLER_HEARTLAND_TALVENOURI, $"http://127.0.0.1:{servers.Port}/storedvalue/",
            SettingNames.CREDITHANDLER_HEARTLAND_TALVENOTOKEN, "sv-key",
            SettingNames.CREDITHANDLER_CASHCARD_URI, $"http://127.0.0.1:{servers.Port}/cashcard",
            SettingNames.CREDITHANDLER_CASHCARD_WEBTOKEN, "cc-token",
            SettingNames.CREDITHANDLER_CASHCARD_PREFIX, "VE", SettingNames.CREDITHANDLER_CASHCARD_LENGTH, "0" }.Concat(nameValues).ToArray();
        changed.Set(all);
        // The device service is kept so the OneCard test can reach the card reader.
        creditHandler = TestSettings.StartCreditHandler(settings, out devices);
        return creditHandler;
    }

    public void Dispose()
    {
        creditHandler?.Stop();
        changed.Dispose();
    }

    private TransactionDto Send(TransactionDto transaction)
    {
        creditHandler.SubmitTransaction(transaction);
        var until = DateTime.Now.AddSeconds(20);
        // Polls like WaitFor but returns on timeout without failing, leaving the caller's Status
        // or balance assert to fail.
        while (transaction.Status != CreditHandlerTransactionStatus.SUCCESS && transaction.Status != CreditHandlerTransactionStatus.FAILURE && DateTime.Now < until)
            Thread.Sleep(50);
        return transaction;
    }

    /// <summary>
    /// With no card, the method is BARCODE with an empty swipe list; with a card, it is CARD with
    /// that card as the only swipe. GrandTotal equals the single item's price.
    /// </summary>
    private static TransactionDto Purchase(decimal price, string barcode = null, CardData card = null) => new TransactionDto
    {
        TransactionType = TransactionType.AUTH_PURCHASE, Barcode = barcode,
        TransactionMethod = card == null ? TransactionMethod.BARCODE : TransactionMethod.CARD,
        CardSwipes = card == null ? new List<CardData>() : new List<CardData> { card },
        Sale = new Sale { TransactionDate = DateTime.Now, GrandTotal = price, SaleItems = new List<SaleItem> { new SaleItem { ProductCode = "P1", ProductName = "Item", Price = price, Quantity = 1 } } }
    };

    /// <summary>
    /// Builds non-sale requests; ReloadAmount is 0 unless a reload amount is given.
    /// </summary>
    private static TransactionDto Request(TransactionType type, string barcode, TransactionMethod method = TransactionMethod.BARCODE, decimal reload = 0) =>
        new TransactionDto { TransactionType = type, Barcode = barcode, TransactionMethod = method, ReloadAmount = reload };

    [Fact]
    public void HeartlandCardGatewayStoredValueAndCashCard()
    {
        Start("Heartland");
        var heartland = (Heartland)creditHandler.Client;
        var reversed = new List<string>();
        creditHandler.TransactionReversed += (s, message) => reversed.Add(message);

        // The authorization code should contain the card brand.
        var sale = Send(Purchase(4m, card: Visa));
        Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, sale.Status);
        Assert.Contains("(Visa)", sale.AuthorizationCode);
        Assert.Equal(CreditHandlerTransactionStatus.FAILURE, Send(Purchase(150m, card: Visa)).Status);
        // A card reversal refers to the sale by its TransactionId2 and carries the original Sale;
        // success also raises TransactionReversed with a message containing "Success".
        var reversal = Send(new TransactionDto { TransactionType = TransactionType.REVERSE, TransactionMethod = TransactionMethod.CARD, TransactionId = sale.TransactionId2, Sale = sale.Sale });
        Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, reversal.Status);
        Assert.Contains(reversed, x => x.Contains("Success"));

        heartland.BatchClose(); // the batch holding the sales so far
        // CreditAuth leaves the auth open until BatchTransactions completes it. The earlier close
        // leaves only this 6.00 auth in the batch, so the newest CLOSEBATCH row records TotalAmt
        // 6.00.
        var auth = Purchase(6m, card: Visa);
        heartland.CreditAuth(auth);
        Assert.Equal(CreditHandlerTransactionStatus.OPENAUTH, auth.Status);
        heartland.BatchTransactions(new List<TransactionDto> { auth });
        Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, auth.Status);
        Assert.True(heartland.BatchClose());
        using (var db = new EfDbContext())
            Assert.Contains("<TotalAmt>6.00</TotalAmt>", db.Transactions.Where(x => x.TransactionType == "CLOSEBATCH").OrderByDescending(x => x.Id).First().TransactionResult);

        const string card = "62772200000011";
        var balance = Send(Request(TransactionType.BALANCE_INQUIRY, card));
        Assert.Equal(25m, balance.StoredValueInfo.Balance);
        var token = Send(new TransactionDto { TransactionType = TransactionType.REGISTER_TOKEN, Barcode = card, StoredValueInfo = balance.StoredValueInfo });
        Assert.Equal(card, token.Token);
        Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, Send(new TransactionDto { TransactionType = TransactionType.UNREGISTER_TOKEN, Token = card, StoredValueInfo = balance.StoredValueInfo }).Status);
        // Balance 25 − 6 leaves 19, so the 60 purchase reports insufficient funds.
        var purchase = Send(Purchase(6m, card));
        Assert.Equal(19m, purchase.StoredValueInfo.Balance);
        Assert.True(Send(Purchase(60m, card)).InsufficientFunds);
        // The 10 reload is paid on Visa through a separate ReloadTransaction and takes 19 to 29;
        // the promo then adds 5, making 34.
        var reload = Request(TransactionType.RELOAD, card, TransactionMethod.CARD, 10m);
        reload.CardSwipes.Add(Visa);
        Assert.Equal(29m, Send(reload).StoredValueInfo.Balance);
        Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, reload.ReloadTransaction.Status);
        var promo = Request(TransactionType.REDEEM_PROMO_CODE, card);
        promo.PromoCode = "WELCOME5";
        Assert.Equal(34m, Send(promo).StoredValueInfo.Balance);
        // Reversing the 6 purchase by its TransactionId adds it back: 34 + 6 = 40.
        var storedValueReversal = Request(TransactionType.REVERSE, card);
        storedValueReversal.TransactionId = purchase.TransactionId;
        Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, Send(storedValueReversal).Status);
        Assert.Equal(40m, Send(Request(TransactionType.BALANCE_INQUIRY, card)).StoredValueInfo.Balance);

        Assert.True(creditHandler.IsBarcodePayment("VE0000000021"));
        Assert.Equal(20m, Send(Request(TransactionType.BALANCE_INQUIRY, "VE0000000021")).StoredValueInfo.Balance);
        // 20 − 7.5 leaves 12.5.
        Assert.Equal(12.5m, Send(Purchase(7.5m, "VE0000000021")).StoredValueInfo.Balance);
    }

    [Fact]
    public void OneCardLogsInOnceVendsMoneyAnswersInquiriesAndSendsCardsToHeartland()
    {
        Start("OneCard", SettingNames.CREDITHANDLER_ONECARD_URL, $"http://127.0.0.1:{servers.Port}/onecard/", SettingNames.CREDITHANDLER_ONECARD_DEVKEY, "dev-key",
            SettingNames.CREDITHANDLER_ONECARD_OPERATORID, "kiosk", SettingNames.CREDITHANDLER_ONECARD_PIN, "1234");
        // The closed-loop card swiped on the kiosk's reader reaches the client as read.
        CardData oneCard = null;
        // The reader raises CardRead during Swipe, so oneCard is set before the next line uses it.
        var reader = (IngenicoUC285)devices.GetDevice<iCardReader>();
        reader.CardRead += (s, card) => oneCard = card;
        reader.Swipe(";6277000000000031=4912?");
        creditHandler.GetCardDataType(oneCard);

        var inquiry = Request(TransactionType.BALANCE_INQUIRY, null);
        inquiry.CardSwipes.Add(oneCard);
        Assert.Equal(20m, Send(inquiry).StoredValueInfo.Balance);
        // The session is read after the first call. The same value after a success and a failed 17
        // purchase (more than 16 is left) shows the client logs in only once.
        string session = ((OneCard)creditHandler.Client).GetSessionId();
        Assert.Equal(16m, Send(Purchase(4m, card: oneCard)).StoredValueInfo.Balance);
        Assert.Equal(CreditHandlerTransactionStatus.FAILURE, Send(Purchase(17m, card: oneCard)).Status);
        Assert.Equal(session, ((OneCard)creditHandler.Client).GetSessionId());
        // A Visa card sent while the OneCard client is active still succeeds.
        Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, Send(Purchase(3m, card: Visa)).Status);
    }

    [Fact]
    public void VeCashCardSellsReloadsAndSendsCardPaymentsAndReversalsToHeartland()
    {
        Start("VeCashCard");
        const string card = "VE0000000022";
        // 20 − 5 leaves 15; 50 fails; a 7 cash reload takes 15 to 22.
        Assert.Equal(20m, Send(Request(TransactionType.BALANCE_INQUIRY, card)).StoredValueInfo.Balance);
        Assert.Equal(15m, Send(Purchase(5m, card)).StoredValueInfo.Balance);
        Assert.Equal(CreditHandlerTransactionStatus.FAILURE, Send(Purchase(50m, card)).Status);
        Assert.Equal(22m, Send(Request(TransactionType.RELOAD, card, TransactionMethod.CASH, 7m)).StoredValueInfo.Balance);

        var sale = Send(Purchase(8m, card: Visa));
        Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, sale.Status);
        var reversal = Send(new TransactionDto { TransactionType = TransactionType.REVERSE, TransactionMethod = TransactionMethod.CARD, TransactionId = sale.TransactionId2, Sale = sale.Sale });
        Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, reversal.Status);
    }

    [Fact]
    public void CastlesPayStoredValueBalanceAndReloadGoThroughHeartland()
    {
        // The Castles client needs the UPT1000 device, but stored-value calls reach the HTTP
        // accounts: 25 plus a 5 cash reload is 30, and an unknown number fails.
        Start("Castles", "Devices.CastlesTerminal", "UPT1000");
        const string card = "62772200000012";
        Assert.Equal(25m, Send(Request(TransactionType.BALANCE_INQUIRY, card)).StoredValueInfo.Balance);
        Assert.Equal(30m, Send(Request(TransactionType.RELOAD, card, TransactionMethod.CASH, 5m)).StoredValueInfo.Balance);
        Assert.Equal(CreditHandlerTransactionStatus.FAILURE, Send(Request(TransactionType.BALANCE_INQUIRY, "62772200009999")).Status);
    }
}
