/*
 * Result of CheckInventory: an out-of-stock flag, the counted fill value and the slot's product.
 */
namespace DatabaseService
{
    public class PARInventoryStatus
    {
        public bool OutOfStock { get; set; }
        public int ToFillValue { get; set; }
        public Product POGSlotProduct { get; set; }
    }
}
