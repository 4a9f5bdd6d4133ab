/*
 * Product entity with a database-generated Id. Its Code is the value that sale lines, images,
 * promotion entries and planogram slots carry as ProductCode.
 */
namespace DatabaseService
{
    public class Product
    {
        public int Id { get; set; }

        /// <summary>
        /// CheckInventory finds a product by this code with FirstOrDefault, so if codes are
        /// duplicated it returns only one of the matching rows.
        /// </summary>
        public string Code { get; set; }

        public string Name { get; set; }

        public string Selection { get; set; }

        public decimal Price { get; set; }

        public string TaxID1 { get; set; }

        public string TaxName1 { get; set; }

        /// <summary>
        /// The four tax slots line up with SaleItem's Tax1–Tax4, TaxRate1–TaxRate4 and
        /// TaxId1–TaxId4.
        /// </summary>
        public decimal Tax1 { get; set; }
        public decimal TaxRate1 { get; set; }

        public string TaxID2 { get; set; }

        public string TaxName2 { get; set; }

        public decimal Tax2 { get; set; }
        public decimal TaxRate2 { get; set; }

        public string TaxID3 { get; set; }

        public string TaxName3 { get; set; }

        public decimal Tax3 { get; set; }
        public decimal TaxRate3 { get; set; }

        public string TaxID4 { get; set; }

        public string TaxName4 { get; set; }

        public decimal Tax4 { get; set; }
        public decimal TaxRate4 { get; set; }

        public decimal Deposit { get; set; }

        public decimal Fee { get; set; }

        public decimal Discount { get; set; }

        public string Area { get; set; }

        public string CategoryCode { get; set; }

        public string Category { get; set; }

        public string Barcodes { get; set; }

        /// <summary>
        /// This is a string, not the HotButton class, which has no DbSet.
        /// </summary>
        public string HotButton { get; set; }

        public bool TempLock { get; set; }
    }
}
