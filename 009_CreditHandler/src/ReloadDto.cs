/*
 * Requests a reload of amount onto card_number, tagged with a device serial, an external reference
 * id and a load type.
 */
namespace CreditHandler
{
    public class ReloadDto
    {
        public string device_serial_number { get; set; }
        public string card_number { get; set; }
        public string external_reference_id { get; set; }
        public string load_type { get; set; }
        public decimal amount { get; set; }
    }
}
