/*
 * Plain holder pairing a transaction result with its transaction id; it has no behaviour of its
 * own.
 */
namespace CreditHandler.Commands.GlobalConnectCastles
{
    public class GlobalConnectCastlesTransaction
    {
        public GlobalConnectCastlesTransaction()
        {

        }

        public GCCastlesTransactionResult TransactionResult { get; set; }
        public string TransactionId { get; set; }
    }
}
