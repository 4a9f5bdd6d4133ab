/*
 * Asks a device to reverse an earlier transaction, named by its original external reference id and
 * transaction type.
 */
namespace CreditHandler
{
    public class ReversalDto
    {
        public string external_reference_id { get; set; }
        public string original_external_reference_id { get; set; }
        public string original_transaction_type { get; set; }
        public string device_serial_number { get; set; }
    }
}
