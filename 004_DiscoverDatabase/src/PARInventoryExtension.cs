/*
 * Estimates how many items a planogram slot has sold since its last fill. It sums the quantities
 * of matching sale lines in sales dated after the fill, and flags the slot out of stock once that
 * count reaches its Par.
 */
using NLog;
using System;
using System.Linq;

namespace DatabaseService
{
    public static class PARInventoryExtension
    {
        private static NLog.Logger logger = LogManager.GetCurrentClassLogger();

        public static PARInventoryStatus CheckInventory(this PlanogramSlot pogItem, bool preSale = false)
        {
            // When preSale is true the count starts at 1, so the item about to be sold is counted
            // too.
            PARInventoryStatus status = new PARInventoryStatus() { OutOfStock = false, ToFillValue = preSale == true ? 1 : 0, POGSlotProduct = null };

            try
            {
                using (DatabaseService.EfDbContext db = new EfDbContext())
                {
                    // A null slot returns the default status: not out of stock, with a null
                    // product.
                    if (pogItem != null)
                    {
                        status.POGSlotProduct = db.Products.Where(x => x.Code == pogItem.ProductCode).FirstOrDefault();
                        // ToUniversalTime treats an Unspecified FillDate as local time; the result
                        // is compared directly with Sale.TransactionDate.
                        DateTime fillDateUtc = pogItem.FillDate.ToUniversalTime();
                        var sales = db.Sales.Include("SaleItems").Where(x => x.TransactionDate > fillDateUtc).ToList();

                        if (sales.Any())
                        {
                            foreach (var sale in sales)
                            {
                                foreach (var saleItem in sale.SaleItems)
                                {
                                    // A sale item counts toward this slot when it sold the slot's
                                    // product.
                                    if (saleItem.ProductCode == pogItem.ProductCode)
                                    {
                                        status.ToFillValue += saleItem.Quantity;
                                    }
                                }
                            }
                        }

                        // Example: Par 10, preSale true and 9 units sold since the fill give 1 + 9
                        // = 10, so OutOfStock is set; with 8 sold the count is 9 and it is not.
                        if (status.ToFillValue >= pogItem.Par)
                        {
                            status.OutOfStock = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure, the status keeps whatever was filled in before the exception.
                logger.Error(ex, "An exception was thrown while attempting to get PAR fill value");
            }

            return status;
        }
    }
}
