/*
 * Describes one item line: barcode, coil name, description, quantity, and decimal price, tax and
 * deposit amounts.
 */
namespace CreditHandler
{
    public class ItemDto
    {
        public string barcode { get; set; }
        public string coil_name { get; set; }
        public decimal deposit { get; set; }
        public string description { get; set; }
        public decimal price { get; set; }
        public decimal tax { get; set; }
        public int quantity { get; set; }
    }
}
