/*
 * Describes one promotion with an integer id, title, description, image URL and UPC.
 */
namespace CreditHandler
{
    public class ListPromotionsResponseDto
    {
        public int id { get; set; }
        public string title { get; set; }
        public string desc { get; set; }
        public string image_url { get; set; }
        /// <summary>
        /// All four timestamps are kept as raw strings, and nothing here parses or checks them.
        /// </summary>
        public string start_timestamp { get; set; }
        public string end_timestamp { get; set; }
        public string created_timestamp { get; set; }
        public string updated_timestamp { get; set; }
        public string upc { get; set; }
    }
}
