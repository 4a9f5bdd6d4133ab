/*
 * Describes a Guid-keyed cash-card reload with a token, equipment, sale type, funding unit, load
 * type, card number and string date.
 */
using System;

namespace CreditHandler
{
    public class ReloadCashCardDto
    {
        public Guid id { get; set; }
        public string accountToken { get; set; }
        public string equipmentId { get; set; }
        public string saleType { get; set; }
        public string fundingUnit { get; set; }
        /// <summary>
        /// Both amounts here are doubles, unlike the decimal amount in ReloadDto.
        /// </summary>
        public double totalAmount { get; set; }
        public string transactionDate { get; set; }
        public double currentBalance { get; set; }
        public string load_type { get; set; }
        public string card_number { get; set; }
    }
}
