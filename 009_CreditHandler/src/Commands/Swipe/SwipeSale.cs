/*
 * Plain result holder filled by SaleTransactionCommand: outcome, request frame text, card brand,
 * Stan and card characters.
 */
namespace CreditHandler.Commands.Swipe
{
    public class SwipeSale
    {
        public SwipeTransactionResult TransactionResult { get; set; }
        public string TransactionData { get; set; }
        public string CardBrand { get; set; }
        public string Stan { get; set; }
        public string CardNumber { get; set; }
    }
}
