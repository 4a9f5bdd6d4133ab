/*
 * Declares a session activity contract for reloading stored-value credit, reporting each outcome
 * through events that carry the transaction.
 */
using System;
using CreditHandler;

namespace SessionService
{
    public interface iStoredValueCreditReloadActivity : iSessionActivity
    {
		event EventHandler<TransactionDto> CreditReloadSuccess;
		event EventHandler<TransactionDto> CreditReloadFailure;
		/// <summary>
		/// Unlike the outcome events, this one carries no payload.
		/// </summary>
		event EventHandler ValidMsrSwipe;
		TransactionDto Transaction{ get; }

		void SetInfoTransaction (TransactionDto transaction);
		void SetReloadAmount (decimal reloadAmount);
		void Reload ();
		void SetOffline ();
		void SetTransactionTimedOut ();
    }
}
