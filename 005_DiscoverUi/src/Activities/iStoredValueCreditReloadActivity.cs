/*
 * Session activity for a credit reload of stored value: setters supply the info transaction and
 * reload amount, Reload performs it, and success or failure events return a TransactionDto.
 */
using CreditHandler;
using DeviceService.Devices;
using SessionService;
using System;

namespace Discover.Ui.Activities
{
    public interface iStoredValueCreditReloadActivity : iSessionActivity
    {
        void SetInfoTransaction(TransactionDto transaction);
        void SetReloadAmount(Decimal reloadAmount);
        void Reload();
        event EventHandler<TransactionDto> CreditReloadSuccess;
        event EventHandler<TransactionDto> CreditReloadFailure;

        /// <summary>
        /// Plain EventHandler, so subscribers get only EventArgs and no card data.
        /// </summary>
        event EventHandler ValidMsrSwipe;
        event EventHandler<CardReadErrorTypes> CardReadError;

        TransactionDto Transaction { get; }

        void SetOffline();
        void SetTransactionTimedOut();
    }
}
