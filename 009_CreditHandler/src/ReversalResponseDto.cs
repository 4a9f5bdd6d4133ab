/*
 * Reports a reversal's result with the account id, URLs, transaction id, net amount and points,
 * and new balances.
 */
namespace CreditHandler
{
    public class ReversalResponseDto
    {
        public string account_id { get; set; }
        public string account_url { get; set; }
        public string url { get; set; }
        public decimal net_transaction_amount { get; set; }
        public int net_transaction_points { get; set; }
        public decimal new_available_balance { get; set; }
        /// <summary>
        /// new_points_balance is a decimal here, but an int in the purchase and reload responses.
        /// </summary>
        public decimal new_points_balance { get; set; }
        public int transaction_id { get; set; }
    }
}
