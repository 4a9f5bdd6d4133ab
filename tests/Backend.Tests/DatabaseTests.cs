using System;
using System.Linq;
using DatabaseService;
using Xunit;

public class DatabaseTests
{
    [Fact]
    public void FirstContextMigratesAndRowsRoundTrip()
    {
        using (var db = new EfDbContext())
        {
            Assert.True(db.Database.SqlQuery<int>("PRAGMA user_version").First() >= 2);
            var sale = new Sale { TransactionId = Guid.NewGuid().ToString(), TransactionDate = DateTime.Now, GrandTotal = 3.25m, PaymentTypeId = PaymentType.CASH };
            sale.SaleItems = new System.Collections.Generic.List<SaleItem> { new SaleItem { ProductCode = "P1", Quantity = 2, Price = 1.5m } };
            db.Sales.Add(sale);
            db.SaveChanges();
        }
        using (var db = new EfDbContext())
        {
            // The newest row by Id is the one just saved, provided no other test writes a sale in
            // between.
            var sale = db.Sales.Include("SaleItems").OrderByDescending(x => x.Id).First();
            Assert.Equal(3.25m, sale.GrandTotal);
            Assert.Equal(PaymentType.CASH, sale.PaymentTypeId);
            Assert.Equal(2, sale.SaleItems.Single().Quantity);
        }
    }

    [Fact]
    public void CheckInventoryCountsOnlyTheSlotsOwnSalesSinceItsFill()
    {
        var slot = new PlanogramSlot { SlotNum = Random.Shared.Next(100000, 999999), ProductCode = Guid.NewGuid().ToString("N"), Par = 3, FillDate = DateTime.Now.AddHours(-1) };
        using (var db = new EfDbContext())
        {
            // Another product whose barcode holds the slot number, and one unit of the slot's own product.
            db.Sales.Add(new Sale { TransactionDate = DateTime.UtcNow, SaleItems = new System.Collections.Generic.List<SaleItem> {
                new SaleItem { ProductCode = "other", ScannedBarcode = "0" + slot.SlotNum + "0", Quantity = 5 },
                new SaleItem { ProductCode = slot.ProductCode, ScannedBarcode = "none", Quantity = 1 } } });
            db.SaveChanges();
        }
        var status = slot.CheckInventory(true);
        // Only the one unit of the slot's own product is counted; the five units of the other
        // product would change ToFillValue if they were.
        Assert.Equal((2, false), (status.ToFillValue, status.OutOfStock));
    }
}
