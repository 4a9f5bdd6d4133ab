/*
 * Sale line entity. Each row belongs to one Sale through SaleId, which EfDbContext makes a
 * required, indexed, cascade-deleting foreign key.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace DatabaseService
{
    public class SaleItem
    {
        public int Id { get; set; }

        public int SaleId { get; set; }

        /// <summary>
        /// Hiding the back-reference keeps a serialized Sale from looping through its items back to
        /// itself.
        /// </summary>
        [XmlIgnore] // this is for serialization
        [JsonIgnore] // this is for webapi only
        public Sale Sale { get; set; }

        /// <summary>
        /// CheckInventory counts a line toward a slot when this equals the slot's ProductCode,
        /// adding its Quantity.
        /// </summary>
        public string ProductCode { get; set; }

        public string ProductName { get; set; }

        public int Quantity { get; set; }

        public decimal Price { get; set; }

        /// <summary>
        /// Tax1–Tax4, with their rates and ids, mirror Product's four tax slots.
        /// </summary>
        public decimal Tax1 { get; set; }

        public decimal TaxRate1 { get; set; }

        public string TaxId1 { get; set; }

        public decimal Tax2 { get; set; }

        public decimal TaxRate2 { get; set; }

        public string TaxId2 { get; set; }

        public decimal Tax3 { get; set; }

        public decimal TaxRate3 { get; set; }

        public string TaxId3 { get; set; }

        public decimal Tax4 { get; set; }

        public decimal TaxRate4 { get; set; }

        public string TaxId4 { get; set; }

        public decimal Fee { get; set; }

        public decimal Deposit { get; set; }

        public decimal Discount { get; set; }

        public string ScannedBarcode { get; set; }

        /// <summary>
        /// The PromotionCode of the promotion that discounted this line.
        /// </summary>
        public string PromotionId { get; set; }
    }
}
