/*
 * Cash reload activity contract that starts from an information transaction, reports each bill
 * inserted, totals the reload amount as a decimal, and ends with success or failure events.
 */
using System;
using CreditHandler;

namespace SessionService
{
    public interface iStoredValueCashReloadActivity : iSessionActivity
    {
        void SetInfoTransaction(TransactionDto infoTransaction);

        event EventHandler<TransactionDto> BillInserted;
        event EventHandler<TransactionDto> CashReloadSuccess;
        event EventHandler<TransactionDto> CashReloadFailure;

        void Reload();
        decimal GetTotalReloadAmount();
        void EndReload();

        void SetOffline();
    }
}
