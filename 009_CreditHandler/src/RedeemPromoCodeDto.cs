/*
 * Carries a promo code with the oan and card values it is redeemed against.
 */
namespace CreditHandler
{
    public class RedeemPromoCodeDto
    {
        public string promo_code { get; set; }
        public string oan { get; set; }
        public string card { get; set; }
    }
}
