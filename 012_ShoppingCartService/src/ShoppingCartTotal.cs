/*
 * Holds the totals of a cart as returned by GetShoppingCartTotal: the item count, subtotals by
 * kind, tax figures, tiered fee and discount amounts, and the final Total.
 */
namespace ShoppingCartService
{
    public class ShoppingCartTotal
    {
        public int TotalItems { get; set; }
        public decimal SubTotal { get; set; }
        public decimal TotalProducts { get; set; }
        public decimal TotalDiscounts { get; set; }
        public decimal TotalDeposits { get; set; }
        public decimal TotalFees { get; set; }
        public decimal TotalTaxes { get; set; }
        public decimal TaxRate { get; set; }
        public bool MultipleTaxRates { get; set; }
        public decimal TieredFee { get; set; }
        public decimal TieredFeeTaxes { get; set; }
        public decimal TieredDiscount { get; set; }
        public decimal Total { get; set; }
    }
}
