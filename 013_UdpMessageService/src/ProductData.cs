/*
 * One product line in a sale: its count, name and price held as text.
 */
namespace UdpMessageService {
    public class ProductData {
        public int Count { get; set; }
        public string Name { get; set; }
        public string Price { get; set; }
    }
}
