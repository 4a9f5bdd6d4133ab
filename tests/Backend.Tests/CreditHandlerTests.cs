/*
 * Starts the credit handler service on default or overridden settings, submits TransactionDto
 * objects and waits until both the object and its database row reach an end status. The tests then
 * check status order, saved sales, reload rows, stored-value balances, badge vend limits, the
 * offline retry queue, sale totals, load and copy of transactions, and the fallback for an unknown
 * client. Helpers build purchases from SaleItems and random card numbers so that rows from other
 * runs cannot match. WithSettings applies overrides only around the given callback, so every
 * service a test starts inside it sees the changed values.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ConfigurationService;
using CreditHandler;
using DatabaseService;
using DeviceService.Devices;
using Xunit;

public class CreditHandlerTests
{
    /// <summary>
    /// The device service handed back by TestSettings is discarded; these tests only need the
    /// credit handler.
    /// </summary>
    static CreditHandlerService StartCreditHandler(iConfigurationService settings, EventHandler<string> clientFailure = null) =>
        TestSettings.StartCreditHandler(settings, out _, clientFailure);

    static void WithSettings(Action<iConfigurationService> run, params (string Name, string Value)[] changes)
    {
        using (var changed = new TestSettings())
        {
            // Flattens the pairs into one array, for example (A, 1), (B, 2) becomes A, 1, B, 2, as
            // Set expects.
            changed.Set(changes.SelectMany(x => new[] { x.Name, x.Value }).ToArray());
            run(changed.Settings);
        }
    }

    /// <summary>
    /// Waits first for the in-memory status to reach one of endStatuses, then for the saved row to
    /// show that same status.
    /// </summary>
    static TransactionDto Submit(CreditHandlerService creditHandler, TransactionDto transaction, params CreditHandlerTransactionStatus[] endStatuses)
    {
        creditHandler.SubmitTransaction(transaction);
        WaitFor(() => endStatuses.Contains(transaction.Status));
        // The client sets the status before it writes its rows.
        WaitFor(() => { using (var db = new EfDbContext()) return db.Transactions.Single(x => x.Id == transaction.Id).Status == transaction.Status.ToString(); });
        return transaction;
    }

    /// <summary>
    /// Polls every 50 ms until done or the time runs out, then calls done once more inside an
    /// assertion, so a timeout fails the test and done is called at least twice.
    /// </summary>
    static void WaitFor(Func<bool> done, int seconds = 15)
    {
        var until = DateTime.Now.AddSeconds(seconds);
        while (!done() && DateTime.Now < until)
            Thread.Sleep(50);
        Assert.True(done());
    }

    static TransactionDto Purchase(params SaleItem[] items) =>
        new TransactionDto { TransactionType = TransactionType.AUTH_PURCHASE, Sale = new Sale { TransactionDate = DateTime.Now, SaleItems = items.ToList() } };

    /// <summary>
    /// The product code comes from the price, so Item(1.25m, 2) gets P1.25.
    /// </summary>
    static SaleItem Item(decimal price, int quantity) => new SaleItem { ProductCode = "P" + price, ProductName = "Item", Price = price, Quantity = quantity };

    static string Barcode() => "212000" + Random.Shared.Next(10000000, 99999999);

    [Fact]
    public void DemoCardPurchaseIsApprovedAndWritesTransactionAndSale()
    {
        var settings = new ConfigurationService.ConfigurationService();
        var creditHandler = StartCreditHandler(settings);
        var statuses = new ConcurrentQueue<CreditHandlerTransactionStatus>();
        var purchase = Purchase(Item(1.25m, 2));
        purchase.TransactionMethod = TransactionMethod.CARD;
        purchase.CardSwipes.Add(new CardData { Track2Masked = ";4111111111111111=2512" });
        // Every PropertyChanged enqueues the status at that moment; the test expects exactly three
        // entries.
        purchase.PropertyChanged += (s, e) => statuses.Enqueue(purchase.Status);
        purchase.ApplyTieredPricing(settings);

        Submit(creditHandler, purchase, CreditHandlerTransactionStatus.SUCCESS, CreditHandlerTransactionStatus.FAILURE);
        creditHandler.Stop();

        Assert.Equal(new[] { CreditHandlerTransactionStatus.SUBMITTED, CreditHandlerTransactionStatus.PROCESSING, CreditHandlerTransactionStatus.SUCCESS }, statuses);
        using (var db = new EfDbContext())
        {
            Assert.Equal("SUCCESS", db.Transactions.Single(x => x.Id == purchase.Id).Status);
            var sale = db.Sales.Include("SaleItems").Single(x => x.Id == purchase.Sale.Id);
            // 2.50 is 1.25 times 2, so with default settings ApplyTieredPricing adds nothing to
            // this sale.
            Assert.Equal(2.50m, sale.GrandTotal);
            Assert.Equal(2, sale.SaleItems.Single().Quantity);
        }
    }

    [Fact]
    public void DemoStoredValueInquiryReloadPurchasePromoAndToken()
    {
        var creditHandler = StartCreditHandler(new ConfigurationService.ConfigurationService());
        var card = Barcode();
        var done = new[] { CreditHandlerTransactionStatus.SUCCESS, CreditHandlerTransactionStatus.FAILURE };
        TransactionDto Send(TransactionDto transaction) { transaction.Barcode = card; return Submit(creditHandler, transaction, done); }

        // Every Send here uses the same new card number, so the balances below build on each other
        // from 0.
        Assert.Equal(0m, Send(new TransactionDto { TransactionType = TransactionType.BALANCE_INQUIRY }).StoredValueInfo.Balance);
        // A cash card (the seeded prefix VE) reports the fixed balance.
        Assert.Equal(1000000m, Submit(creditHandler, new TransactionDto { TransactionType = TransactionType.BALANCE_INQUIRY, Barcode = "VE" + card }, done).StoredValueInfo.Balance);
        var reload = Send(new TransactionDto { TransactionType = TransactionType.RELOAD, TransactionMethod = TransactionMethod.CARD, ReloadAmount = 5m });
        Send(new TransactionDto { TransactionType = TransactionType.RELOAD, TransactionMethod = TransactionMethod.CASH, ReloadAmount = 1m });
        var purchase = Send(Purchase(Item(4m, 1)));
        // 5 by card plus 1 in cash gives 6, and the 4 purchase leaves 2.
        Assert.Equal((CreditHandlerTransactionStatus.SUCCESS, 2m), (purchase.Status, purchase.StoredValueInfo.Balance));
        var declined = Send(Purchase(Item(10m, 1)));
        // A purchase of 10 against a balance of 2 fails and is flagged as insufficient funds.
        Assert.Equal((CreditHandlerTransactionStatus.FAILURE, true), (declined.Status, declined.InsufficientFunds));
        // Redeeming the code raises the balance from 2 to 2.87.
        Assert.Equal(2.87m, Send(new TransactionDto { TransactionType = TransactionType.REDEEM_PROMO_CODE, PromoCode = "vekiosk" }).StoredValueInfo.Balance);
        Assert.Equal(card, Send(new TransactionDto { TransactionType = TransactionType.REGISTER_TOKEN, TransactionMethod = TransactionMethod.BARCODE }).Token);
        // A card registration without a stored-value swipe ends as a failure.
        Assert.Equal(CreditHandlerTransactionStatus.FAILURE, Send(new TransactionDto { TransactionType = TransactionType.REGISTER_TOKEN, TransactionMethod = TransactionMethod.CARD }).Status);
        creditHandler.Stop();

        using (var db = new EfDbContext())
        {
            var reloadRow = db.Reloads.Single(x => x.TransactionId == reload.TransactionId);
            Assert.Equal(5m, reloadRow.ReloadAmount);
            // A reload paid with TransactionMethod.CARD is saved with the CREDIT_CARD payment
            // type.
            Assert.Equal(PaymentType.CREDIT_CARD, reloadRow.PaymentTypeId);
        }
    }

    [Fact]
    public void RfidBadgePurchaseIsApprovedWithinTodaysVendLimitOnly()
    {
        // A fresh badge number per run keeps the Single lookups below to this test's rows.
        var badge = "B" + Guid.NewGuid().ToString("N").Substring(0, 8);
        using (var db = new EfDbContext())
        {
            db.Badges.Add(new Badge { BadgeNum = badge, VendLimit = 3 });
            db.SaveChanges();
        }
        WithSettings(settings =>
        {
            var creditHandler = StartCreditHandler(settings);
            var done = new[] { CreditHandlerTransactionStatus.SUCCESS, CreditHandlerTransactionStatus.FAILURE };
            TransactionDto BadgePurchase(int quantity)
            {
                var purchase = Purchase(Item(1m, quantity));
                purchase.TransactionMethod = TransactionMethod.BADGE;
                purchase.BadgeNum = badge;
                return Submit(creditHandler, purchase, done);
            }

            Assert.IsType<Rfid>(creditHandler.Client);
            Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, BadgePurchase(2).Status);
            // Another 2 units would make 4 against the vend limit of 3.
            var overLimit = BadgePurchase(2);
            creditHandler.Stop();

            Assert.Equal(CreditHandlerTransactionStatus.FAILURE, overLimit.Status);
            Assert.True(overLimit.InsufficientFunds);
            using (var db = new EfDbContext())
                Assert.Equal(PaymentType.BADGE, db.Sales.Single(x => x.BadgeNum == badge).PaymentTypeId);
        }, (SettingNames.CREDITHANDLER_CLIENT, "Rfid"));
    }

    [Fact]
    public void OfflineQueueRestoresRetriesExpiresAndReportsFailures()
    {
        var purchase = Purchase(Item(4m, 1));
        purchase.Barcode = Barcode();
        purchase.TransactionDate = DateTime.Now.AddDays(-1);
        var reload = new TransactionDto { TransactionType = TransactionType.RELOAD, TransactionMethod = TransactionMethod.CASH, Barcode = Barcode(), ReloadAmount = 5m };
        var expired = Purchase(Item(1m, 1));
        expired.Barcode = Barcode();
        expired.TransactionDate = DateTime.Now.AddDays(-3);
        // All three rows are saved as SUBMITTED before the service starts, so it finds them as
        // queued work.
        new[] { purchase, reload, expired }.ToList().ForEach(x => { x.Status = CreditHandlerTransactionStatus.SUBMITTED; x.SaveToDb(); });

        // Heartland's stored-value service is down (nothing listens on 127.0.0.1:1), so the queued items stay submitted.
        WithSettings(settings =>
        {
            var failures = new ConcurrentQueue<string>();
            var creditHandler = StartCreditHandler(settings);
            creditHandler.TransactionFailure += (s, message) => failures.Enqueue(message);
            var attempts = new List<(int Attempts, DateTime At)>();
            // Each poll records the purchase row's attempt count whenever it changes, together
            // with the time of the change.
            WaitFor(() =>
            {
                using (var db = new EfDbContext())
                {
                    var row = db.Transactions.Single(x => x.Id == purchase.Id);
                    if (attempts.LastOrDefault().Attempts != row.NumberOfAttempts)
                        attempts.Add((row.NumberOfAttempts, DateTime.Now));
                }
                // The trailing space after the Id keeps, for example, ID 1 from matching ID 12.
                return failures.Count(x => x.Contains("ID: " + purchase.Id + " ") || x.Contains("ID: " + reload.Id + " ")) == 2;
            });
            // A purchase taken offline is checked against the card's ledger row, made with the default balance.
            var offline = Purchase(Item(9m, 1));
            offline.Barcode = purchase.Barcode;
            Assert.True(creditHandler.CanRunOffline(offline));
            Assert.True(offline.InsufficientFunds);
            var balance = creditHandler.GetOfflineBalance(purchase.Barcode);
            creditHandler.Stop();

            using (var db = new EfDbContext())
            {
                Assert.Equal("FAILURE", db.Transactions.Single(x => x.Id == expired.Id).Status);
                // The row dated three days back ends as FAILURE without a single attempt, while
                // the rows dated one day back and today are retried.
                Assert.Equal(0, db.Transactions.Single(x => x.Id == expired.Id).NumberOfAttempts);
                Assert.Equal(3, db.Transactions.Single(x => x.Id == reload.Id).NumberOfAttempts);
                // A restored item keeps its age across the retries that save it again.
                Assert.Equal(purchase.TransactionDate, db.Transactions.Single(x => x.Id == purchase.Id).TransactionDate, TimeSpan.FromSeconds(1));
                // The ledger row still holds the 7.5 default balance, since no offline purchase
                // was taken from it.
                Assert.Equal(7.5m, db.Balances.Single(x => x.Id == balance.Id).Amount);
            }
            Assert.Equal(new[] { 1, 2, 3 }, attempts.Select(x => x.Attempts).Where(x => x > 0));
            // The last two attempts are more than 0.8 s apart, with a 1 s retry interval and 50 ms
            // polling.
            Assert.True((attempts.Last().At - attempts[attempts.Count - 2].At).TotalSeconds > 0.8);
        }, (SettingNames.CREDITHANDLER_CLIENT, "Heartland"), (SettingNames.CREDITHANDLER_HEARTLAND_TALVENOURI, "http://127.0.0.1:1/"), (SettingNames.CREDITHANDLER_HEARTLAND_TALVENOTOKEN, "token"),
           (SettingNames.CREDITHANDLER_OFFLINESALES, "True"), (SettingNames.CREDITHANDLER_OFFLINESALESDEFAULTBALANCE, "7.5"),
           (SettingNames.CREDITHANDLER_RETRYINTERVALSECONDS, "1"), (SettingNames.CREDITHANDLER_MAXNUMBEROFATTEMPTS, "2"),
           (SettingNames.CREDITHANDLER_MAXLIFETIME, "2"));
    }

    [Fact]
    public void SaleTotalsWithFourTaxesDepositDiscountAndCardFee()
    {
        WithSettings(settings =>
        {
            var creditHandler = StartCreditHandler(settings);
            var item = Item(2m, 2);
            item.Fee = 0.10m; item.Discount = 0.20m; item.Deposit = 0.05m;
            item.TaxRate1 = 0.05m; item.TaxRate2 = 0.02m; item.TaxRate3 = 0.01m; item.TaxRate4 = 0.005m;
            var purchase = Purchase(item);
            purchase.TransactionMethod = TransactionMethod.CARD;
            purchase.CardSwipes.Add(new CardData { Track2Masked = ";5454545454545454=2512", CardType = CardType.CARD });
            purchase.ApplyTieredPricing(settings);
            Submit(creditHandler, purchase, CreditHandlerTransactionStatus.SUCCESS);
            // Submit waits only for the transaction row; the sale row is written separately, so
            // this also waits for its Id and its row.
            WaitFor(() => { using (var db = new EfDbContext()) return purchase.Sale.Id > 0 && db.Sales.Any(x => x.Id == purchase.Sale.Id); });
            creditHandler.Stop();

            using (var db = new EfDbContext())
            {
                var sale = db.Sales.Single(x => x.Id == purchase.Sale.Id);
                // (2.00 + 0.10 + 0.25 card fee - 0.20) x 2 = 4.30; taxes 8.5% of 4.30 = 0.3655 -> 0.37; deposits 0.10.
                Assert.Equal(new[] { 4.30m, 0.37m, 0.10m, 0.70m, 0.40m, 4.77m }, new[] { sale.ProductTotal, sale.TaxTotal, sale.DepositTotal, sale.FeeTotal, sale.DiscountTotal, sale.GrandTotal });
            }
            // Four rates are several; items that share one rate have one.
            Assert.True(purchase.GetSaleTotal().MultipleTaxRates);
            var sameRate = Purchase(Item(1m, 1), Item(2m, 1));
            sameRate.Sale.SaleItems.ForEach(x => x.TaxRate1 = 0.05m);
            Assert.False(sameRate.GetSaleTotal().MultipleTaxRates);
        }, (SettingNames.TIEREDPRICING_TIEREDPRICINGTYPE, "Fee"), (SettingNames.TIEREDPRICING_TIEREDPRICINGFEE, "0.25"),
           (SettingNames.TIEREDPRICING_TIEREDPRICINGFEETYPE, "FIXED"));
    }

    [Fact]
    public void TransactionsLoadBackWhatWasSavedAndCopiesTakeOnlyStoredValueSwipes()
    {
        var saved = new TransactionDto { TransactionType = TransactionType.RELOAD, Status = CreditHandlerTransactionStatus.FAILURE, Sale = new Sale(), TransactionData = "data", TransactionResult = "result", InsufficientFunds = true, ReloadTransactionId = 7 };
        saved.SaveToDb();
        using (var db = new EfDbContext())
        {
            var loaded = db.Transactions.Single(x => x.Id == saved.Id).LoadFromDb();
            // These four fields are read back from the saved row by LoadFromDb.
            Assert.Equal(("data", "result", true, 7), (loaded.TransactionData, loaded.TransactionResult, loaded.InsufficientFunds, loaded.ReloadTransactionId));
        }

        var copy = new TransactionDto();
        copy.CopyStoredValue(new TransactionDto { TransactionMethod = TransactionMethod.CARD, CardSwipes = new List<CardData> { new CardData { CardType = CardType.CARD } } });
        // A swipe whose CardType is CARD is not copied.
        Assert.Empty(copy.CardSwipes);
    }

    [Fact]
    public void UnknownClientSettingGivesMockClientAndClientFailure()
    {
        WithSettings(settings =>
        {
            var failures = new ConcurrentQueue<string>();
            var creditHandler = StartCreditHandler(settings, (s, message) => failures.Enqueue(message));
            var purchase = Purchase(Item(1m, 1));
            creditHandler.SubmitTransaction(purchase);
            // The purchase still succeeds, through the mock client that replaces the unrecognized
            // one.
            WaitFor(() => purchase.Status == CreditHandlerTransactionStatus.SUCCESS);
            creditHandler.Stop();

            Assert.IsType<MockCreditHandlerClient>(creditHandler.Client);
            // Single requires that exactly one client failure was reported.
            Assert.Contains("Configuration unrecognized 42", failures.Single());
        }, (SettingNames.CREDITHANDLER_CLIENT, "42"));
    }
}
