using System;
using System.Collections.Generic;

namespace DatabaseService
{
    /// <summary>
    /// A price promotion of the shopping cart: the products it takes, when it runs and what it
    /// takes off. It is active between StartDate and EndDate (either may be null), on the listed
    /// Days, between StartTime and EndTime.
    /// </summary>
    public class Promotion
    {
        public int Id { get; set; }

        /// <summary>
        /// Written to SaleItem.PromotionId on the sale lines it discounts.
        /// </summary>
        public string PromotionCode { get; set; }

        public PromotionTypes PromotionTypeId { get; set; }

        /// <summary>
        /// A percentage for Percentage, the bundle price for PromotionalProducts.
        /// </summary>
        public decimal? Adjustment { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Times of day, such as "08:00" and "17:30".
        /// </summary>
        public string StartTime { get; set; }

        public string EndTime { get; set; }

        /// <summary>
        /// English day names, such as "Monday,Friday".
        /// </summary>
        public string Days { get; set; }

        public List<PromotionProduct> PromotionProducts { get; set; }
    }

    public class PromotionProduct
    {
        public int Id { get; set; }

        public int PromotionId { get; set; }

        public string ProductCode { get; set; }

        /// <summary>
        /// For PromotionalProducts: the product that the bundle's discount is booked against.
        /// </summary>
        public bool Adjust { get; set; }
    }

    /// <summary>
    /// Stored as its number in Promotion.PromotionTypeId.
    /// </summary>
    public enum PromotionTypes
    {
        Free = 1,
        EveryOtherFree = 2,
        Percentage = 3,
        PromotionalProducts = 4
    }
}
