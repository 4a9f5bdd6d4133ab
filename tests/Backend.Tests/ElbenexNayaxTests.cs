/*
 * Runs two payment clients against the PaymentServers fixture, which xUnit shares across this
 * class's tests. xUnit builds a new instance for each test and calls Dispose after it. Each test
 * therefore starts its own credit handler with its own setting overrides, and Dispose stops the
 * handler and undoes the overrides. Start must be called before Send, Card or any use of
 * creditHandler or deviceService, since both are null until then.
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

public class ElbenexNayaxTests : IClassFixture<PaymentServers>, IDisposable
{
    private readonly TestSettings changed = new TestSettings();
    private ConfigurationService.ConfigurationService settings => changed.Settings;
    private readonly PaymentServers servers;
    private DeviceService.DeviceService deviceService;
    private CreditHandlerService creditHandler;

    public ElbenexNayaxTests(PaymentServers servers) => this.servers = servers;

    /// <summary>Points the kiosk at the stand-ins and starts the credit handler with the given client as App joins it.</summary>
    private void Start(string client, params string[] nameValues)
    {
        // Puts the client setting in front of the caller's name/value pairs.
        var all = new[] { SettingNames.CREDITHANDLER_CLIENT, client }.Concat(nameValues).ToArray();
        changed.Set(all);
        // The device service is kept so a test can reach the payment terminal device.
        creditHandler = TestSettings.StartCreditHandler(settings, out deviceService);
    }

    public void Dispose()
    {
        // creditHandler is null when a test failed before Start.
        creditHandler?.Stop();
        changed.Dispose();
    }

    /// <summary>
    /// Unlike the WaitFor in the other tests, this one asserts nothing on timeout; the assertion
    /// that follows it fails instead.
    /// </summary>
    private static void WaitFor(Func<bool> done, int seconds = 20)
    {
        var until = DateTime.Now.AddSeconds(seconds);
        while (!done() && DateTime.Now < until)
            Thread.Sleep(50);
    }

    private TransactionDto Send(TransactionDto transaction)
    {
        creditHandler.SubmitTransaction(transaction);
        WaitFor(() => transaction.Status == CreditHandlerTransactionStatus.SUCCESS || transaction.Status == CreditHandlerTransactionStatus.FAILURE);
        return transaction;
    }

    /// <summary>
    /// With price 0 there is no Sale at all, and with no card there is an empty swipe list rather
    /// than null.
    /// </summary>
    private TransactionDto Request(TransactionType type, TransactionMethod method, CardData card = null, AccountInfo account = null, string token = null, decimal price = 0, decimal reload = 0) => new TransactionDto
    {
        TransactionType = type, TransactionMethod = method, StoredValueInfo = account, Token = token, ReloadAmount = reload,
        CardSwipes = card == null ? new List<CardData>() : new List<CardData> { card },
        Sale = price == 0 ? null : new Sale { TransactionDate = DateTime.Now, GrandTotal = price, SaleItems = new List<SaleItem> { new SaleItem { ProductCode = "P1", ProductName = "Item", Price = price, Quantity = 1 } } }
    };

    private CardData Card(string track2)
    {
        var card = new CardData { Track2 = track2, Track2Masked = ";" + track2 + "?" };
        // GetCardDataType fills in the card's CardType, which the tests assert on afterwards.
        creditHandler.GetCardDataType(card);
        return card;
    }

    [Fact]
    public void ElbenexBalanceTokenSaleBatchReloadsAndPasswordUpdate()
    {
        // The same URI serves both the swipe terminal and the e-commerce settings, and the
        // fixture's certificate is given as both tokens.
        string uri = $"https://127.0.0.1:{servers.HttpsPort}/elbenex/ec2", pem = servers.Certificate.ExportCertificatePem();
        Start("ELBENEX", SettingNames.DEVICES_MAGNETICSTRIPEREADER, "MOCK",
            SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_URI, uri, SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_USERNAME, "kiosk",
            SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_PASSWORD, "old", SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_SERIALNUMBER, "SWIPE01",
            SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_TOKEN, pem, SettingNames.CREDITHANDLER_ELBENEX_ECOMMERCE_URI, uri,
            SettingNames.CREDITHANDLER_ELBENEX_ECOMMERCE_USERNAME, "kiosk", SettingNames.CREDITHANDLER_ELBENEX_ECOMMERCE_PASSWORD, "ecom",
            SettingNames.CREDITHANDLER_ELBENEX_ECOMMERCE_SERIALNUMBER, "ECOM01", SettingNames.CREDITHANDLER_ELBENEX_ECOMMERCE_TOKEN, pem);
        // processUpdates replaces the swipe terminal's expired password.
        WaitFor(() => settings.GetValue(SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_PASSWORD) != "old");
        // Asserted again because WaitFor does not fail on its own.
        Assert.NotEqual("old", settings.GetValue(SettingNames.CREDITHANDLER_ELBENEX_CARDSWIPE_PROXIMITY_PASSWORD));

        var moreCard = Card("6396210000000011=4912");
        Assert.Equal(CardType.STORED_VALUE, moreCard.CardType);
        var balance = Send(Request(TransactionType.BALANCE_INQUIRY, TransactionMethod.CARD, moreCard));
        Assert.Equal(25m, balance.StoredValueInfo.Balance);
        Assert.Equal("501", balance.StoredValueInfo.Attributes["consumerId"]);

        balance.StoredValueInfo.Attributes["billingPostalCode"] = "43004";
        string token = Send(Request(TransactionType.REGISTER_TOKEN, TransactionMethod.CARD, moreCard, balance.StoredValueInfo)).Token;
        Assert.Equal("11", token.ToELBENEXCardToken().CardId);
        var sale = Send(Request(TransactionType.AUTH_PURCHASE, TransactionMethod.TOKEN, token: token, price: 4m));
        // The balance of 25 less the 4 sale leaves 21.
        Assert.Equal(21m, sale.StoredValueInfo.Balance);
        // 40 is more than the 21 left, so the sale is flagged as insufficient funds.
        Assert.True(Send(Request(TransactionType.AUTH_PURCHASE, TransactionMethod.TOKEN, token: token, price: 40m)).InsufficientFunds);
        var cardSale = Send(Request(TransactionType.AUTH_PURCHASE, TransactionMethod.CARD, moreCard, price: 1m));
        Assert.Equal(20m, cardSale.StoredValueInfo.Balance);
        creditHandler.Client.BatchTransactions(new List<TransactionDto> { cardSale });
        // Batching the approved card sale leaves its status at SUCCESS.
        Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, cardSale.Status);

        var byCard = Send(Request(TransactionType.RELOAD, TransactionMethod.CARD, Card("4111111111111111=3012"), balance.StoredValueInfo, reload: 10m));
        Assert.Equal(30m, byCard.StoredValueInfo.Balance);
        // The card reload takes 20 to 30, and 5 in cash then gives 35.
        Assert.Equal(35m, Send(Request(TransactionType.RELOAD, TransactionMethod.CASH, account: balance.StoredValueInfo, reload: 5m)).StoredValueInfo.Balance);

        Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, Send(Request(TransactionType.UNREGISTER_TOKEN, TransactionMethod.TOKEN, account: balance.StoredValueInfo, token: token)).Status);
        // Once the token is unregistered, an inquiry made with it fails.
        Assert.Equal(CreditHandlerTransactionStatus.FAILURE, Send(Request(TransactionType.BALANCE_INQUIRY, TransactionMethod.TOKEN, token: token)).Status);
    }

    [Fact]
    public void NayaxTerminalAnswersSalesAndLynxKeepsBalances()
    {
        // The base URL without its trailing slash, which every request adds.
        Start("Nayax", SettingNames.CREDITHANDLER_NAYAXLYNX_URL, $"http://127.0.0.1:{servers.Port}/lynx",
            SettingNames.CREDITHANDLER_NAYAXLYNX_USERNAME, "kiosk", SettingNames.CREDITHANDLER_NAYAXLYNX_PASSWORD, "lynx");
        var terminal = (NayaxTerminal)deviceService.GetDevice<iNayaxTerminal>();
        terminal.Cards["4111111111111111"] = 10m;
        TransactionDto Sale(decimal price)
        {
            var sale = Request(TransactionType.AUTH_PURCHASE, TransactionMethod.CARD, price: price);
            creditHandler.SubmitTransaction(sale);
            // The card is presented only after the terminal has a session amount to charge.
            WaitFor(() => terminal.SessionAmount != null);
            terminal.PresentCard("4111111111111111");
            WaitFor(() => sale.Status == CreditHandlerTransactionStatus.SUCCESS || sale.Status == CreditHandlerTransactionStatus.FAILURE);
            return sale;
        }
        Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, Sale(6m).Status);
        // The 6 sale takes the card's 10 down to 4.
        Assert.Equal(4m, terminal.Cards["4111111111111111"]);
        // 5 is more than the 4 left, so the terminal's answer is FAILURE.
        Assert.Equal("FAILURE", Sale(5m).TransactionResult);

        var balance = new TransactionDto { TransactionType = TransactionType.BALANCE_INQUIRY, Barcode = "5400000000000021" };
        Assert.Equal(12.5m, Send(balance).StoredValueInfo.Balance);
        var reload = new TransactionDto { TransactionType = TransactionType.RELOAD, Barcode = "5400000000000021", ReloadAmount = 7.5m };
        // 12.5 plus the 7.5 reload gives 20.
        Assert.Equal(20m, Send(reload).StoredValueInfo.Balance);

        // A reload refused with a body that is not JSON (here an empty 404) is a failure.
        changed.Set(SettingNames.CREDITHANDLER_NAYAXLYNX_URL, $"http://127.0.0.1:{servers.Port}/none/");
        Assert.Equal(CreditHandlerTransactionStatus.FAILURE, Send(new TransactionDto { TransactionType = TransactionType.RELOAD, Barcode = "5400000000000021", ReloadAmount = 1m }).Status);
    }
}
