/*
 * Defines two purchase result shapes. The first has URLs, a transaction id, net amount and points,
 * new balances and reward values. The second is keyed by a Guid and has a token, equipment, sale
 * type, funding unit, amount, balance and date.
 */
using System;

namespace CreditHandler
{
    public class PurchaseResponseDto
    {
        public string account_url { get; set; }
        public string reward_url { get; set; }
        public string url { get; set; }
        public string account_id { get; set; }
        public int transaction_id { get; set; }
        public decimal net_transaction_amount { get; set; }
        public int net_transaction_points { get; set; }
        public decimal new_available_balance { get; set; }
        public int new_points_balance { get; set; }
        public decimal reward_amount { get; set; }
        public int reward_points { get; set; }
        /// <summary>
        /// created is an int rather than a DateTime, so any time value arrives as a bare number.
        /// </summary>
        public int created { get; set; }
    }

    public class PurchaseResponseVECASHDto
    {
        public Guid id { get; set; }
        public string accountToken { get; set; }
        public string equipmentId { get; set; }
        public string saleType { get; set; }
        public string fundingUnit { get; set; }
        public decimal totalAmount { get; set; }
        /// <summary>
        /// currentBalance is a double while totalAmount is a decimal, so arithmetic that mixes them
        /// needs an explicit cast.
        /// </summary>
        public double currentBalance { get; set; }
        public System.DateTime transactionDate { get; set; }
    }

}
