/*
 * xUnit tests that drive the stored-value activities of a SessionKiosk through its simulated
 * devices: a card reader, a bill validator, a barcode scanner and a fingerprint scanner. Each test
 * makes a fresh random card number and first looks it up with LookUp. LookUp returns the
 * TransactionDto carried by GetInfoSuccess, and the tests pass it to each follow-on activity
 * through SetInfoTransaction. The tests then subscribe to that activity's events, trigger a
 * device, and wait on the captured result before asserting.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CreditHandler;
using DatabaseService;
using DeviceService.Devices;
using Discover.Ui.Activities;
using DPUruNet;
using SessionService;
using Xunit;

public class StoredValueTests
{
    /// <summary>
    /// A closed-loop card: its number is no payment card's, so the reader hands it on as read.
    /// </summary>
    static string NewCard()
    {
        // Next's upper bound is exclusive, so the suffix is always nine digits and the number has
        // fifteen characters before a last digit is added.
        var number = "627722" + Random.Shared.Next(100000000, 999999999);
        // Appends each digit 0 to 9 in turn and keeps the first result that IsPaymentCard rejects.
        // First throws InvalidOperationException if all ten are payment cards.
        return Enumerable.Range(0, 10).Select(d => number + d).First(card => !StandInSwipeReader.IsPaymentCard(card));
    }

    /// <summary>
    /// The cast lets the test inject a track by hand, and it throws InvalidCastException if the
    /// configured reader is another type.
    /// </summary>
    static void Swipe(SessionKiosk kiosk, string track) => ((IngenicoUC285)kiosk.Devices.GetDevice<iCardReader>()).Swipe(track);

    /// <summary>
    /// The stored-value lookup that the given scan starts, as GetInfoSuccess hands it on.
    /// </summary>
    static TransactionDto LookUp(SessionKiosk kiosk, Action scan)
    {
        // The handler is attached before scan runs, so an event raised during the scan is still
        // caught. It is removed afterwards so later lookups in the same test are not captured by
        // this closure.
        var storedValue = kiosk.Session.GetActivity<iStoredValueActivity>(false);
        TransactionDto info = null;
        EventHandler<TransactionDto> found = (s, t) => info = t;
        storedValue.GetInfoSuccess += found;
        scan();
        // info stays null if the event never arrives, and callers read StoredValueInfo from the
        // result without a null check.
        SessionKiosk.WaitFor(() => info != null, 5);
        storedValue.GetInfoSuccess -= found;
        return info;
    }

    /// <summary>
    /// Wraps the card in a track-style string and sends it as a swipe at idle.
    /// </summary>
    static TransactionDto LookUp(SessionKiosk kiosk, string card) => LookUp(kiosk, () => Swipe(kiosk, ";" + card + "=2512101?"));

    [Fact]
    public void SwipeAtIdleLooksUpTheBalanceAndOfflineTheStoredBalanceAnswers()
    {
        var card = NewCard();
        using (var kiosk = new SessionKiosk(("CreditHandler.OfflineSales", "True")))
        {
            // A fresh card is expected to start at 0, and the lookup leaves the stored-value
            // activity focused.
            Assert.Equal(0m, LookUp(kiosk, card).StoredValueInfo.Balance);
            var storedValue = kiosk.Session.GetActivity<iStoredValueActivity>(false);
            Assert.True(storedValue.IsFocused);

            // The row's Hash is the lowercase hex SHA-256 of the card's UTF-8 bytes, 64 characters
            // long. Going offline is then expected to read the 7.25 from this row.
            var hash = string.Concat(SHA256.HashData(Encoding.UTF8.GetBytes(card)).Select(b => b.ToString("x2")));
            using (var db = new EfDbContext())
            {
                db.Balances.Add(new Balance { Hash = hash, AccountId = "", Amount = 7.25m, Created = DateTime.Now, LastUpdated = DateTime.Now });
                db.SaveChanges();
            }
            storedValue.SetOffline();
            Assert.Equal(7.25m, storedValue.Transaction.StoredValueInfo.Balance);
        }
    }

    [Fact]
    public void CashReloadTotalsTheBillsTakenAndSubmitsOneCashReload()
    {
        var card = NewCard();
        // Each pair is a configuration key and value: the AE281U5M validator is selected and
        // offline sales are enabled.
        using (var kiosk = new SessionKiosk(("Devices.BillValidatorReader", "AE281U5M"), ("CreditHandler.OfflineSales", "True")))
        {
            var info = LookUp(kiosk, card);
            var reload = kiosk.Session.GetActivity<iStoredValueCashReloadActivity>();
            var validator = (AE281U5M)kiosk.Devices.GetDevice<iBillValidator>();
            TransactionDto result = null;
            reload.CashReloadSuccess += (s, t) => result = t;
            reload.SetInfoTransaction(info);

            // Bills are refused before Reload and after EndReload, and only the 5 and 10 inserted
            // between them count toward the 15 total.
            Assert.False(validator.InsertBill(5));
            reload.Reload();
            Assert.True(validator.InsertBill(5) && validator.InsertBill(10));
            Assert.Equal(15m, reload.GetTotalReloadAmount());
            reload.EndReload();
            Assert.False(validator.InsertBill(1));

            SessionKiosk.WaitFor(() => result != null, 5);
            // Comparing tuples checks type, method, amount and card number in one assertion.
            Assert.Equal((TransactionType.RELOAD, TransactionMethod.CASH, 15m, card),
                (result.TransactionType, result.TransactionMethod, result.ReloadAmount, result.GetStoredValueCardNumber()));

            // The processing screen timed out: the reload goes offline onto the local balance.
            var balance = kiosk.CreditHandler.GetOfflineBalance(card).Amount;
            // The 20 inserted here is expected to land on the balance read just before, whatever
            // its value.
            reload.Reload();
            validator.InsertBill(20);
            reload.EndReload();
            reload.SetOffline();
            Assert.Equal(balance + 20m, kiosk.CreditHandler.GetOfflineBalance(card).Amount);
        }
    }

    [Fact]
    public void CardReloadPaidBySwipeRaisesTheBalanceAndAnUnreadableSwipeIsReported()
    {
        var card = NewCard();
        using (var kiosk = new SessionKiosk())
        {
            var info = LookUp(kiosk, card);
            var reload = kiosk.Session.GetActivity<iStoredValueCreditReloadActivity>();
            int errors = 0, swipes = 0;
            TransactionDto result = null;
            reload.CardReadError += (s, e) => errors++;
            reload.ValidMsrSwipe += (s, e) => swipes++;
            reload.CreditReloadSuccess += (s, t) => result = t;
            reload.SetInfoTransaction(info);
            reload.SetReloadAmount(20m);

            // Only the unreadable track should raise CardReadError, and only the full track
            // ValidMsrSwipe, giving one of each.
            Swipe(kiosk, "unreadable");
            Swipe(kiosk, "%B4055011111111111^TEST/CARD^1812101?;4055011111111111=18121010000000?");
            Assert.Equal((1, 1), (errors, swipes));
            reload.Reload();

            SessionKiosk.WaitFor(() => result != null, 5);
            // A fresh lookup through GetInfo(true) should show exactly 20, because the new card
            // started at 0.
            Assert.Equal(20m, LookUp(kiosk, () => kiosk.Session.GetActivity<iStoredValueActivity>().GetInfo(true)).StoredValueInfo.Balance);
        }
    }

    [Fact]
    public void ScannedPromoCodeIsRedeemedOnTheAccountAndAnUnknownCodeFails()
    {
        var card = NewCard();
        using (var kiosk = new SessionKiosk())
        {
            var info = LookUp(kiosk, card);
            var promo = kiosk.Session.GetActivity<iStoredValueRedeemPromoActivity>();
            // A BlockingCollection lets TryTake wait up to 5000 ms for each outcome, whether
            // success or failure.
            var results = new BlockingCollection<(bool Success, TransactionDto Transaction)>();
            promo.SetInfoTransaction(info);
            promo.BarcodeScanned += (s, code) => promo.Redeem(code);
            promo.RedeemPromoSuccess += (s, t) => results.Add((true, t));
            promo.RedeemPromoFailure += (s, t) => results.Add((false, t));

            kiosk.Devices.GetDevice<iBarcodeScanner>().ScanBarcode("vekiosk");
            Assert.True(results.TryTake(out var redeemed, 5000) && redeemed.Success);
            // The card starts at 0, so the balance equals the credited 0.87. The attribute holds
            // the same amount as text.
            Assert.Equal(("0.87", 0.87m), (redeemed.Transaction.StoredValueInfo.Attributes["Redeemed_Credit"], redeemed.Transaction.StoredValueInfo.Balance));
            // Redeem is called directly here rather than through a scan.
            promo.Redeem("UNKNOWN");
            Assert.True(results.TryTake(out var refused, 5000) && !refused.Success);
        }
    }

    [Fact]
    public void RegisteredFingerprintFindsTheAccountAtIdleUntilUnregistered()
    {
        var card = NewCard();
        var identity = SessionKiosk.Unique("identity");
        // A GUID's 16 bytes give each test run a fingerprint of its own.
        var finger = new Fmd(Guid.NewGuid().ToByteArray());
        using (var kiosk = new SessionKiosk())
        {
            var info = LookUp(kiosk, card);
            var scanner = (MockFingerprintScanner)kiosk.Devices.GetDevice<iFingerprintScanner>();
            var register = kiosk.Session.GetActivity<iStoredValueRegisterFingerprintActivity>();
            var registered = new ConcurrentQueue<TransactionDto>();
            register.RegisterFingerprintSuccess += (s, t) => registered.Enqueue(t);
            register.SetInfoTransaction(info);
            register.RegisterFingerprint(identity, "12345");
            // The registration only completes once a finger is scanned after RegisterFingerprint.
            scanner.OnFingerprintScanned(finger);
            SessionKiosk.WaitFor(() => registered.Count == 1, 5);
            // A second finger is a registration of its own, with a row of its own.
            register.RegisterFingerprint(SessionKiosk.Unique("identity"), "12345");
            scanner.OnFingerprintScanned(new Fmd(Guid.NewGuid().ToByteArray()));
            SessionKiosk.WaitFor(() => registered.Count == 2, 5);
            Assert.NotEqual(registered.First().Id, registered.Last().Id);
            // Completing the activity is expected to return focus to idle, where the next scan
            // starts a lookup.
            kiosk.Session.Complete(register);
            Assert.True(kiosk.Session.IdleActivity.IsFocused);

            // Scanning the first finger at idle should find the account and return the card as its
            // Token.
            var byFinger = LookUp(kiosk, () => scanner.OnFingerprintScanned(finger));
            Assert.Equal(card, byFinger.Token);

            var unregister = kiosk.Session.GetActivity<iStoredValueUnregisterFingerprintActivity>();
            TransactionDto unregistered = null;
            unregister.UnregisterFingerprintSuccess += (s, t) => unregistered = t;
            unregister.SetInfoTransaction(byFinger);
            unregister.UnregisterFingerprint();
            SessionKiosk.WaitFor(() => unregistered != null, 5);
            using (var db = new EfDbContext())
                Assert.False(db.Fingerprints.Any(x => x.Identity == identity));

            // A lookup without the account's info ends in failure on both.
            var failures = new ConcurrentQueue<string>();
            register.RegisterFingerprintFailure += (s, t) => failures.Enqueue("register");
            unregister.UnregisterFingerprintFailure += (s, t) => failures.Enqueue("unregister");
            register.SetInfoTransaction(new TransactionDto());
            register.RegisterFingerprint(SessionKiosk.Unique("identity"), "12345");
            unregister.SetInfoTransaction(new TransactionDto());
            unregister.UnregisterFingerprint();
            // No wait comes before this assertion, so both failure events must fire synchronously
            // and in call order for the queue to match.
            Assert.Equal(new[] { "register", "unregister" }, failures);
        }
    }
}
