/*
 * Reports the redeemed code, credit granted, transaction id, resulting balance and the oan it
 * applied to.
 */
namespace CreditHandler
{
    public class RedeemPromoCodeResponseDto
    {
        public string redeemed_code { get; set; }
        public decimal redeemed_credit { get; set; }
        public int transaction_id { get; set; }
        public decimal new_balance { get; set; }
        public string oan { get; set; }
    }
}
