/*
 * Checks the payment clients that talk to the serial card terminal (Swipe, Adaria, Castles). Each
 * test starts the credit handler with the same wiring the application uses, then drives the
 * terminal object exposed by the UPT1000 device. Start writes the settings through TestSettings so
 * Dispose can put them back. Start must run first because it assigns creditHandler, deviceService
 * and device. Purchase presents a card, submits a one-item sale and polls Status until a
 * background thread sets SUCCESS or FAILURE. The tests then check card funds, result text, and how
 * heartbeats change device state and shopping-cart settings.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ConfigurationService;
using CreditHandler;
using CreditHandler.Commands.GlobalConnectCastles;
using DatabaseService;
using DeviceService.Devices;
using Xunit;

/// <summary>
/// The payment clients on the serial terminal (the UPT1000 stand-in), joined as App joins them.
/// </summary>
public class TerminalClientTests : IDisposable
{
    /// <summary>
    /// Keeps each setting's first-seen value so Dispose can restore it, since all tests share one
    /// settings database.
    /// </summary>
    private readonly TestSettings changed = new TestSettings();
    private ConfigurationService.ConfigurationService settings => changed.Settings;
    private DeviceService.DeviceService deviceService;
    private CreditHandlerService creditHandler;
    /// <summary>
    /// Start casts the iCastlesTerminal returned by the device service to UPT1000, which is why it
    /// sets Devices.CastlesTerminal to UPT1000.
    /// </summary>
    private UPT1000 device;

    private void Start(string client, params string[] nameValues)
    {
        // The null values write nothing; they only make TestSettings remember the current max
        // amount, max quantity and timeout, because a heartbeat in the Swipe test rewrites the
        // first two. Caller pairs come after the defaults and are applied later, so a repeated
        // name takes the caller's value while the first saved original is kept.
        nameValues = new[] { SettingNames.CREDITHANDLER_CLIENT, client, "Devices.CastlesTerminal", "UPT1000",
            SettingNames.SHOPPINGCART_MAXAMOUNT, null, SettingNames.SHOPPINGCART_MAXQUANTITY, null, SettingNames.CREDITHANDLER_TRANSACTIONTIMEOUTSECONDS, null }.Concat(nameValues).ToArray();
        changed.Set(nameValues);
        // Starts the language and device services, the handler and the client the factory picks
        // from CREDITHANDLER_CLIENT; deviceService comes back through out so Dispose can stop it.
        creditHandler = TestSettings.StartCreditHandler(settings, out deviceService);
        device = (UPT1000)deviceService.GetDevice<iCastlesTerminal>();
    }

    public void Dispose()
    {
        // Null-conditional because a test can fail before Start assigns these; the handler stops
        // first, then the devices, and settings are restored last.
        creditHandler?.Stop();
        deviceService?.Stop();
        changed.Dispose();
    }

    private static void WaitFor(Func<bool> done, int seconds = 20)
    {
        // SpinUntil returns false on timeout, so a condition that is never reached fails the test
        // instead of hanging it.
        Assert.True(SpinWait.SpinUntil(done, TimeSpan.FromSeconds(seconds)));
    }

    /// <summary>
    /// Buys one item of the given price with the card in the terminal's reader.
    /// </summary>
    private TransactionDto Purchase(decimal price, TerminalCard card)
    {
        // The card must be in the reader before the sale is submitted, because the terminal
        // charges or declines against this card's Funds.
        device.Terminal.PresentCard(card);
        var purchase = new TransactionDto
        {
            TransactionType = TransactionType.AUTH_PURCHASE,
            TransactionMethod = TransactionMethod.CARD,
            Sale = new Sale { TransactionDate = DateTime.Now, SaleItems = new List<SaleItem> { new SaleItem { ProductCode = "T" + price, ProductName = "Item", Price = price, Quantity = 1 } } }
        };
        creditHandler.SubmitTransaction(purchase);
        // Status is set on another thread; because WaitFor asserts, a sale still pending after 40
        // seconds fails the test.
        WaitFor(() => purchase.Status == CreditHandlerTransactionStatus.SUCCESS || purchase.Status == CreditHandlerTransactionStatus.FAILURE, 40);
        return purchase;
    }

    /// <summary>
    /// Produces a 16-digit number: "4111", eight random digits, then "1111". Each call gives a
    /// distinct card whose last four digits are 1111, which the CARD(LAST4) check relies on.
    /// </summary>
    private static TerminalCard Card(decimal funds, bool storedValue = false) =>
        new TerminalCard { Number = "4111" + Random.Shared.Next(10000000, 99999999) + "1111", Brand = "VISA", Funds = funds, StoredValue = storedValue };

    [Fact]
    public void SwipeReadsSerialRaisesSwipesSellsTakesHeartbeatsAndDrivesTheTerminal()
    {
        Start("Swipe");
        var client = (Swipe)creditHandler.Client;
        var swiped = new ConcurrentQueue<CardData>();
        client.CardSwiped += (s, card) => swiped.Enqueue(card);
        Assert.Equal("CTS10042", device.SerialNumber);

        var card = Card(5m);
        device.Terminal.PresentCard(card);
        device.Terminal.SendCardPresented();
        // Presenting the card and sending the presented message raises CardSwiped exactly once.
        WaitFor(() => swiped.Count == 1);
        Assert.Equal(CardType.CledcOnboardCC, swiped.Single().CardType);
        // Funds 5: the first 3.25 sale is approved and leaves 1.75. The second needs 3.25, more
        // than is left, so it is declined and Funds stays 1.75.
        var approved = Purchase(3.25m, card);
        var declined = Purchase(3.25m, card);
        Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, approved.Status);
        Assert.Contains("CARD TYPE:VISA STAN:", approved.TransactionResult);
        Assert.EndsWith("CARD(LAST4):1111", approved.TransactionResult);
        Assert.StartsWith("FAILURE DECLINED", declined.TransactionResult);
        Assert.Equal(1.75m, card.Funds);
        // An amount of 100 or more is sent whole.
        var large = Card(150m);
        // 150 − 123.45 leaves 26.55.
        Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, Purchase(123.45m, large).Status);
        Assert.Equal(26.55m, large.Funds);

        // The heartbeat carries the offline flag, max vends and max amount. The client copies them
        // into device.Offline and the shopping-cart settings, which Start marked for restore.
        device.Terminal.Offline = true;
        device.Terminal.MaxVends = 12;
        device.Terminal.MaxAmount = 40.5m;
        device.Terminal.SendHeartbeat();
        WaitFor(() => device.Offline && settings.GetValue(SettingNames.SHOPPINGCART_MAXQUANTITY, 0) == 12);
        Assert.Equal(40.5m, settings.GetValue(SettingNames.SHOPPINGCART_MAXAMOUNT, 0m));

        // Neither call is followed by a wait; the asserts expect the terminal to hold the result
        // as soon as each call returns.
        client.SendLoyaltyBarcode("60123456789012");
        Assert.Equal("60123456789012", device.Terminal.LoyaltyBarcode);
        client.RebootTerminal();
        Assert.Equal(1, device.Terminal.Reboots);
    }

    [Fact]
    public void AdariaReadsSerialAndSellsOnTheTerminalsAnswer()
    {
        // The same terminal, with no swipe event checked. Funds 2: the 1.5 sale leaves 0.5, so the
        // second 1.5 sale is declined.
        Start("Adaria");
        Assert.Equal("CTS10042", device.SerialNumber);
        var card = Card(2m);
        Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, Purchase(1.5m, card).Status);
        Assert.StartsWith("FAILURE DECLINED", Purchase(1.5m, card).TransactionResult);
        var large = Card(150m);
        Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, Purchase(123.45m, large).Status);
        Assert.Equal(26.55m, large.Funds);
    }

    [Fact]
    public void CastlesPaySyncsSettingsRaisesSwipesSellsAndTracksHeartbeats()
    {
        // A retry interval of 45 and offline sales on should be written to the terminal as "45"
        // and "1".
        Start("Castles", SettingNames.CREDITHANDLER_LYNK_RETRYINTERVAL, "45", SettingNames.CREDITHANDLER_OFFLINECREDITCARDSALES, "True");
        var client = (CastlesPay)creditHandler.Client;
        var swiped = new ConcurrentQueue<CardData>();
        var pending = new ConcurrentQueue<string>();
        client.CardSwiped += (s, card) => swiped.Enqueue(card);
        creditHandler.PendingOfflineTransactions += (s, text) => pending.Enqueue(text);
        // Settings are read and the differing ones written; the watchdog marks the silent terminal offline.
        WaitFor(() => device.Terminal.Settings[(byte)GctSetting.RETRYINTERVAL] == "45" && device.Terminal.Settings[(byte)GctSetting.OFFLINECC] == "1" && device.Offline);
        Assert.Equal("CTS10042", device.SerialNumber);

        // A stored-value card with zero funds is still reported on swipe, as STORED_VALUE with its
        // number as Track2.
        var giftCard = Card(0m, storedValue: true);
        device.Terminal.PresentCard(giftCard);
        device.Terminal.SendCardPresented();
        WaitFor(() => swiped.Count == 1);
        Assert.Equal((CardType.STORED_VALUE, giftCard.Number), (swiped.Single().CardType, swiped.Single().Track2));

        device.Terminal.IpAddress = "10.20.30.40";
        device.Terminal.CellularReception = 3;
        device.Terminal.SendHeartbeat();
        // A heartbeat clears the offline state set by the watchdog and carries the IP address and
        // reception level.
        WaitFor(() => !device.Offline && device.IpAddress == "10.20.30.40" && device.CellularReception == 3);
        // Funds 4: the 2.5 sale leaves 1.5, so the second 2.5 sale is declined.
        var card = Card(4m);
        var approved = Purchase(2.5m, card);
        Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, approved.Status);
        Assert.EndsWith("TxId:" + approved.TransactionId, approved.TransactionResult);
        Assert.StartsWith("FAILURE DECLINED", Purchase(2.5m, card).TransactionResult);

        // Offline, the terminal stores card sales to send later and reports them in its heartbeats.
        device.Terminal.Offline = true;
        // Succeeds although the card holds only 1.5, because the offline terminal stores the sale
        // instead of charging it.
        Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, Purchase(9m, card).Status);
        device.Terminal.SendHeartbeat();
        // The count arrives with the next heartbeat, and the handler raises
        // PendingOfflineTransactions with the text; a second stored sale raises it to 2.
        WaitFor(() => device.PendingTransactions == 1 && pending.Contains("There are 1 offline transactions pending"));
        Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, Purchase(9m, card).Status);
        device.Terminal.SendHeartbeat();
        WaitFor(() => device.PendingTransactions == 2 && pending.Contains("There are 2 offline transactions pending"));

        client.RebootTerminal();
        Assert.Equal(1, device.Terminal.Reboots);
    }
}
