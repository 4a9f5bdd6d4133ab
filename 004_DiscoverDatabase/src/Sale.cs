// Callers name the enum PaymentTypes as well.
global using PaymentTypes = DatabaseService.PaymentType;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DatabaseService
{
    /// <summary>
    /// Sale header. EfDbContext maps its SaleItems with a required SaleId foreign key and cascade
    /// delete, so deleting a sale also deletes its lines.
    /// </summary>
    public class Sale
    {
        public int Id { get; set; }

        public string TransactionId { get; set; }

        /// <summary>
        /// CheckInventory compares this value with a UTC fill date, and CreateNew turns it into a
        /// DateTimeOffset according to its Kind.
        /// </summary>
        public DateTime TransactionDate { get; set; }

        public decimal TaxTotal { get; set; }

        public decimal DiscountTotal { get; set; }

        public decimal FeeTotal { get; set; }

        public decimal DepositTotal { get; set; }

        public decimal ProductTotal { get; set; }

        public decimal GrandTotal { get; set; }

        public string BadgeNum { get; set; }

        public bool TieredPricing { get; set; }

        public PaymentType PaymentTypeId { get; set; }

        public DateTime? ProcessedDate { get; set; }

        /// <summary>
        /// Being virtual lets EF load it lazily through a proxy; CheckInventory loads it eagerly
        /// with Include.
        /// </summary>
        public virtual List<SaleItem> SaleItems { get; set; }
    }

    public enum PaymentType
    {
        UNKNOWN = 0,
        STORED_VALUE = 1,
        CREDIT_CARD = 2,
        CASH = 3,
        BADGE = 4,
        // Spellings of the payment clients and the UI for the same types.
        STOREDVALUE = STORED_VALUE, CREDIT = CREDIT_CARD, CREDITCARD = CREDIT_CARD, Credit_Card = CREDIT_CARD, Card = CREDIT_CARD,
        /// <summary>
        /// Aliases share values, so Enum.ToString of a value may return any of its names; OTHER is
        /// 0, like UNKNOWN.
        /// </summary>
        Cash_Notes = CASH, BADGENUMBER = BADGE, GIFTBADGE = BADGE, OTHER = UNKNOWN
    }
}
