/*
 * Plain container for sale totals: item count, subtotal, the product, discount, deposit, fee and
 * tax sums, tax-rate details and the grand total. It computes nothing.
 */
using System.Security.Cryptography;

namespace CreditHandler.Helpers
{
    public class SaleTotal 
    {
        public int TotalItems { get; set; }

        public decimal SubTotal { get; set; }

        public decimal TotalProducts { get; set; }

        public decimal TotalDiscounts { get; set; }

        public decimal TotalDeposits { get; set; }

        public decimal TotalFees { get; set; }

        public decimal TotalTaxes { get; set; }

        public bool MultipleTaxRates { get; set; }

        public decimal TaxRate { get; set; }

        public decimal Total { get; set; }
    }
}
