/*
 * Drives a SessionKiosk through its shopping and checkout activities and checks what the cart and
 * checkout produce. The tests cover totals with promotions, taxes, deposits and a tiered fee, and
 * the amount and quantity limits. They also cover slot positions, promotion timing, card checkout
 * with vend, alert, saved sale and UDP broadcast, a timed-out checkout that is reversed, and a
 * stored-value sale taken offline. Products and promotions are first written to the database with
 * codes from SessionKiosk.Unique or random slots, so that rows left by other tests cannot match
 * the assertions. Each kiosk is built with setting overrides given as name/value pairs and is
 * disposed at the end of its using block.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using CreditHandler;
using DatabaseService;
using DeviceService.Devices;
using Discover.Ui.Activities;
using Xunit;

public class CartTests
{
    [Fact]
    public void CartLimitsPromotionsByDayTotalsWithTaxesDepositTieredFeeAndSaleItems()
    {
        Product a, b, c;
        var code = SessionKiosk.Unique("PR");
        using (var db = new EfDbContext())
        {
            a = new Product { Code = SessionKiosk.Unique("A"), Name = "A", Price = 2m, Deposit = 0.10m, TaxRate1 = 0.04m, TaxRate2 = 0.03m, TaxRate3 = 0.02m, TaxRate4 = 0.01m };
            b = new Product { Code = SessionKiosk.Unique("B"), Name = "B", Price = 8m };
            c = new Product { Code = SessionKiosk.Unique("C"), Name = "C", Price = 0.5m };
            db.Products.AddRange(new[] { a, b, c });
            // Every promotion built here takes 50 off product A and differs only in type, days and
            // code.
            Promotion Promo(PromotionTypes type, string days, string promotionCode = null) => new Promotion { PromotionCode = promotionCode, PromotionTypeId = type, Adjustment = 50,
                StartTime = "00:00", EndTime = "23:59:59", Days = days, PromotionProducts = new List<PromotionProduct> { new PromotionProduct { ProductCode = a.Code } } };
            // Its Days names only tomorrow, so this free promotion must not apply today.
            db.Promotions.Add(Promo(PromotionTypes.Free, DateTime.Now.AddDays(1).DayOfWeek.ToString()));
            // Listing all seven days makes this percentage promotion, carrying the promo code, the
            // only one that applies.
            db.Promotions.Add(Promo(PromotionTypes.Percentage, "Sunday,Monday,Tuesday,Wednesday,Thursday,Friday,Saturday", code));
            db.SaveChanges();
        }
        using (var kiosk = new SessionKiosk(("ShoppingCart.MaxAmount", "10"), ("ShoppingCart.MaxQuantity", "3"),
            ("TieredPricing.TieredPricingFee", "0.25"), ("TieredPricing.TieredPricingFeeType", "Flat"), ("TieredPricing.TieredPricingType", "Fee")))
        {
            var events = new List<string>();
            kiosk.Cart.ShoppingCartMaxAmountExceeded += (s, m) => events.Add("amount");
            kiosk.Cart.ShoppingCartMaxQuantityExceeded += (s, m) => events.Add("quantity");
            kiosk.Cart.ConfirmRemoval += (s, item) => events.Add("confirm " + item.Product.Name);
            var shopping = kiosk.Session.GetActivity<iShoppingActivity>();
            shopping.AddItem(a, null, 0);
            shopping.AddItem(a, null, 0);

            // 2 x (2.00 + 0.10 deposit) less 50% of each unit; taxes 10% of 4.00 less 10% of 2.10, plus 10% of the 0.50 fee.
            var total = kiosk.Cart.GetShoppingCartTotal();
            // The expected Total 2.84 equals TotalProducts 2.10 plus TotalFees 0.50 (the flat 0.25
            // for each of two units) plus TotalTaxes 0.24; deposits and the discount are already
            // inside TotalProducts.
            Assert.Equal((2.10m, 2.10m, 0.20m, 0.50m, 0.24m, 2.84m), (total.TotalProducts, total.TotalDiscounts, total.TotalDeposits, total.TotalFees, total.TotalTaxes, total.Total));
            // Both units of A collapse into one sale item carrying the promotion code, with a
            // per-unit discount of 1.05, half of 2.10.
            Assert.Equal(new[] { (code, 2, 1.05m) }, kiosk.Cart.ToSaleItems().Select(x => (x.PromotionId, x.Quantity, x.Discount)));

            // The unit that breaks a limit is taken out without asking, a product new to the cart too.
            shopping.AddItem(b, null, 0);
            shopping.AddItem(c, null, 0);
            shopping.AddItem(c, null, 0);
            // B at 8.00 pushes the cart past the 10 maximum amount, and the second C makes four
            // units against a maximum of three; no confirm entry appears, so ConfirmRemoval is
            // never raised.
            Assert.Equal(new[] { "amount", "quantity" }, events);
            Assert.Equal(new[] { (a.Code, 2), (c.Code, 1) }, kiosk.Cart.GetShoppingCart().Select(x => (x.Product.Code, x.Quantity)));

            kiosk.Cart.EmptyCart();
            Assert.Empty(kiosk.Cart.GetShoppingCart());
            // EmptyCart clears the applied promotions as well as the items.
            Assert.Empty(kiosk.Cart.ShoppingCartPromotions);

            // A unit added after a removal takes the position that the removal freed.
            shopping.AddItem(c, null, 11);
            shopping.AddItem(c, null, 12);
            kiosk.Cart.RemoveItem(c);
            shopping.AddItem(c, null, 13);
            // Slots 11 and 12 fill positions 1 and 2; the removal takes the unit in position 2,
            // and slot 13 then fills it.
            Assert.Equal(new Dictionary<int, int> { { 1, 11 }, { 2, 13 } }, kiosk.Cart.GetShoppingCart().Single().SlotNumbers);

            // Without Days a promotion runs every day, still only within its dates; without EndTime, to the end of the day.
            Assert.False(kiosk.Cart.IsPromoActive(new Promotion { StartTime = "00:00", EndTime = "23:59:59", EndDate = DateTime.Now.AddDays(-1) }));
            Assert.True(kiosk.Cart.IsPromoActive(new Promotion { StartTime = "00:00", Days = DateTime.Now.DayOfWeek.ToString() }));
        }
    }

    [Fact]
    public void CardCheckoutVendsAlertsSavesAndBroadcastsTheSaleAndADeclinedCardFails()
    {
        // A random slot number keeps the vend list and the alert check from matching other tests'
        // slots.
        var slot = Random.Shared.Next(100000, 999999);
        var product = SessionKiosk.AddProduct(1.25m, slot: slot);
        using (var listener = new UdpClient())
        using (var kiosk = new SessionKiosk(("UdpMessage.SubnetAddress", "127.0.0.1"), ("UdpMessage.Port", "5079")))
        {
            // ReuseAddress is set before Bind, where it takes effect, on the same port the kiosk's
            // UDP settings name.
            listener.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Client.Bind(new IPEndPoint(IPAddress.Loopback, 5079));
            // Receive throws after 5000 ms instead of blocking forever when nothing is broadcast.
            listener.Client.ReceiveTimeout = 5000;
            // Only alerts raised after this moment are searched.
            var since = DateTime.UtcNow;
            TransactionDto approved = null, declined = null;
            var checkout = kiosk.Session.GetActivity<iCheckoutActivity>(false);
            // As the processing screens do, the result is listened for once checkout has started.
            kiosk.Session.SessionActivityDetected += (s, message) => { if (message == "Checkout") checkout.CheckoutSuccess += (x, t) => approved = t; };
            checkout.CheckoutFailed += (s, t) => declined = t;
            var shopping = kiosk.Session.GetActivity<iShoppingActivity>();
            shopping.AddItem(product, product.Barcodes, slot);

            ((IngenicoUC285)kiosk.Devices.GetDevice<iCardReader>()).Swipe("%B4111111111111111^TEST/CARD^2512101?;4111111111111111=25121010000000?");
            SessionKiosk.WaitFor(() => approved != null && kiosk.Session.IdleActivity.IsFocused);
            Assert.Equal(new[] { slot }, ((MockUCB)kiosk.Devices.GetDevice<iUCB>()).Vends);
            // The single sale of this slot's product is expected to raise an OutOfStock alert that
            // names the slot.
            Assert.Contains(SessionKiosk.AlertsSince(since), x => x.Subject == "OutOfStock" && x.Body.Contains(slot.ToString()));
            // The client saves the sale once the approval's listeners have run.
            SessionKiosk.WaitFor(() => { using (var db = new EfDbContext()) return db.SaleItems.Any(x => x.ProductCode == product.Code); }, 5);
            IPEndPoint from = null;
            // The broadcast is UTF-8 JSON text that holds a Name field of "Test".
            Assert.Contains("\"Name\":\"Test\"", Encoding.UTF8.GetString(listener.Receive(ref from)));
            Assert.Empty(kiosk.Cart.GetShoppingCart());

            kiosk.Session.GetActivity<iShoppingActivity>().AddItem(product, null, 0);
            kiosk.Devices.GetDevice<iBarcodeScanner>().ScanBarcode("212000" + Random.Shared.Next(10000000, 99999999));
            // This scanned card number is expected to be declined; focus then returns to shopping
            // and the cart keeps its item.
            SessionKiosk.WaitFor(() => declined != null && shopping.IsFocused);
            Assert.Equal(CreditHandlerTransactionStatus.FAILURE, declined.Status);
            Assert.Single(kiosk.Cart.GetShoppingCart());
        }
    }

    [Fact]
    public void CheckoutThatTimesOutIsReversed()
    {
        var product = SessionKiosk.AddProduct(2.00m);
        // A gateway that takes the connection and never answers.
        var gateway = new TcpListener(IPAddress.Loopback, 0);
        gateway.Start();
        using (var kiosk = new SessionKiosk(("CreditHandler.Client", "Heartland"), ("CreditHandler.Heartland.Uri", "https://127.0.0.1:" + ((IPEndPoint)gateway.LocalEndpoint).Port + "/gateway")))
        {
            var checkout = kiosk.Session.GetActivity<iCheckoutActivity>(false);
            kiosk.Session.GetActivity<iShoppingActivity>().AddItem(product, product.Barcodes, 0);
            ((IngenicoUC285)kiosk.Devices.GetDevice<iCardReader>()).Swipe("%B4111111111111111^TEST/CARD^2512101?;4111111111111111=25121010000000?");
            // Waits until the request is in flight before the timeout is forced.
            SessionKiosk.WaitFor(() => checkout.Transaction?.Status == CreditHandlerTransactionStatus.PROCESSING);

            // The processing screen's timer ran out.
            var purchase = checkout.Transaction;
            checkout.SetTransactionTimedOut();
            using (var db = new EfDbContext())
            {
                Assert.Equal(CreditHandlerTransactionStatus.RESPONSE_NEGATIVE.ToString(), db.Transactions.Single(x => x.Id == purchase.Id).Status);
                // The reversal is a new row with a higher Id, and its sale data names the product.
                Assert.Contains(db.Transactions.Where(x => x.Id > purchase.Id).ToList(), x => x.TransactionType == TransactionType.REVERSAL.ToString() && x.SaleData.Contains(product.Code));
            }
        }
        gateway.Stop();
    }

    [Fact]
    public void StoredValueCheckoutTakenOfflineIsTakenFromTheOfflineBalance()
    {
        var product = SessionKiosk.AddProduct(2.34m);
        var card = "212000" + Random.Shared.Next(10000000, 99999999);
        // A stored-value service that takes the connection and never answers.
        var service = new TcpListener(IPAddress.Loopback, 0);
        service.Start();
        using (var kiosk = new SessionKiosk(("CreditHandler.Client", "Heartland"), ("CreditHandler.Heartland.TalveNoUri", "http://127.0.0.1:" + ((IPEndPoint)service.LocalEndpoint).Port + "/"),
            ("CreditHandler.OfflineSales", "True"), ("CreditHandler.OfflineSalesDefaultBalance", "20")))
        {
            var checkout = kiosk.Session.GetActivity<iCheckoutActivity>(false);
            kiosk.Session.GetActivity<iShoppingActivity>().AddItem(product, product.Barcodes, 0);
            kiosk.Devices.GetDevice<iBarcodeScanner>().ScanBarcode(card);
            SessionKiosk.WaitFor(() => checkout.Transaction?.Status == CreditHandlerTransactionStatus.PROCESSING);

            // The processing screen's timer ran out and the sale may run offline.
            Assert.True(kiosk.CreditHandler.CanRunOffline(checkout.Transaction));
            checkout.SetOffline();
            // 17.66 is the default offline balance of 20 less the 2.34 sale.
            Assert.Equal(17.66m, kiosk.CreditHandler.GetOfflineBalance(card).Amount);
        }
        // Stopped after the kiosk is disposed, so the listener outlives every request made to it.
        service.Stop();
    }
}
