/*
 * Plain data holder for one sale's outcome, transaction data, card brand, Stan and card number; it
 * has no behavior.
 */
namespace CreditHandler.Commands.Adaria
{
    public class AdariaSale
    {
        public AdariaTransactionResult TransactionResult { get; set; }
        public string TransactionData { get; set; }
        public string CardBrand { get; set; }
        public string Stan { get; set; }
        public string CardNumber { get; set; }
    }
}
