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
            // A version of at least 2 shows that the first context ran the migrations.
            Assert.True(db.Database.SqlQuery<int>("PRAGMA user_version").First() >= 2);
            var sale = new Sale { TransactionId = Guid.NewGuid().ToString(), TransactionDate = DateTime.Now, GrandTotal = 3.25m, PaymentTypeId = PaymentType.CASH };
            sale.SaleItems = new System.Collections.Generic.List<SaleItem> { new SaleItem { ProductCode = "P1", Quantity = 2, Price = 1.5m } };
            db.Sales.Add(sale);
            db.SaveChanges();
        }
        using (var db = new EfDbContext())
        {
            // A second context reads the row back from the database rather than from the tracked
            // entity.
            var sale = db.Sales.Include("SaleItems").OrderByDescending(x => x.Id).First();
            Assert.Equal(3.25m, sale.GrandTotal);
            Assert.Equal(PaymentType.CASH, sale.PaymentTypeId);
            Assert.Equal(2, sale.SaleItems.Single().Quantity);
        }
    }
}
