/*
 * Reports a reload's outcome: account id and URLs, transaction id, the net amount and points
 * moved, and the new available and points balances.
 */
namespace CreditHandler
{
    public class ReloadResponseDto
    {
        public string account_id { get; set; }
        public string account_url { get; set; }
        public decimal net_transaction_amount { get; set; }
        public int net_transaction_points { get; set; }
        public decimal new_available_balance { get; set; }
        public int new_points_balance { get; set; }
        public int transaction_id { get; set; }
        public string url { get; set; }
    }
}
