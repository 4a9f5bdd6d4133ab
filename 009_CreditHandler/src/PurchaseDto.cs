/*
 * Builds a purchase request from a card number, account info text, device serial, external
 * reference id and an array of items.
 */
namespace CreditHandler
{
    public class PurchaseDto
    {
        public string card_number { get; set; }
        public string account_info { get; set; }
        public string device_serial_number { get; set; }
        public string external_reference_id { get; set; }
        public ItemDto[] items { get; set; }
    }
}
