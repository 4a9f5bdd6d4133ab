/*
 * Holds a cart item, a selection number, a transaction and a current-of-total count as settable
 * properties, with no logic of its own.
 */
using CreditHandler;
using ShoppingCartService;


namespace SessionService
{
    public class CheckoutVendStatus
    {
        public ShoppingCartItem CurrentCartItem { get; set; }
        public int Selection { get; set; }
        public TransactionDto Transaction { get; set; }
        public int CurrentCount { get; set; }
        public int TotalCount { get; set; }
    }
}
