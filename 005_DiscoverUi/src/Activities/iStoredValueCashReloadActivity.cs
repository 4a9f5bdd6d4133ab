/*
 * Session activity for adding cash to stored value: SetInfoTransaction takes a TransactionDto,
 * Reload and EndReload bracket the reload, BillInserted signals inserted bills, and
 * GetTotalReloadAmount returns the amount.
 */
using CreditHandler;
using SessionService;
using System;

namespace Discover.Ui.Activities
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
