/*
 * One sale record: a canceled flag, its product lines and when it was processed.
 */
using System;
using System.Collections.Generic;

namespace UdpMessageService
{
    public class SaleData
    {
        public Boolean Canceled { get; set; }
        public List<ProductData> Products { get; set; }
        public DateTime Processed { get; set; }

        /// <summary>
        /// Products starts as an empty list, so a new sale is never null there.
        /// </summary>
        public SaleData() {
            // Initialise default values
            Products = new List<ProductData>();
        }
    }
}
