/*
 * A contract for the credit handler: callers set the payment client through SetCreditHandlerClient
 * and read it back through Client, run the handler between Start and Stop, and submit or reverse
 * transactions. They can also check stored-value balances, reload or purchase offline, ask which
 * payment features exist, and listen for five failure and status events.
 */
using DatabaseService;
using DeviceService.Devices;
using System;

namespace CreditHandler
{
    /// <summary>
    /// The transaction queue and its payment client, as the session, UI, alert and middleware
    /// services and the clients themselves use it.
    /// </summary>
    public interface iCreditHandlerService
    {
        iCreditHandlerClient Client { get; }

        event EventHandler<string> ClientFailure;
        event EventHandler<string> TransactionFailure;
        event EventHandler<string> TransactionReversed;
        event EventHandler<string> PendingOfflineTransactions;
        event EventHandler<string> AuthorizationFailure;

        void Start();
        void Stop();
        void SetCreditHandlerClient(iCreditHandlerClient client);
        void SubmitTransaction(TransactionDto transaction);
        void ReverseTransaction(string message);

        string GetStoredValueName();
        bool CanRunOffline(TransactionDto transaction);
        Balance GetOfflineBalance(string credential);
        bool ReloadOffline(TransactionDto transaction);
        bool PurchaseOffline(TransactionDto transaction);
        void GetCardDataType(CardData cardData);
        bool IsBarcodePayment(string barcode);
        bool HasBarcodePayment();
        bool HasPromotionCodes();
        bool HasFingerprint();
        bool HasNFC();
        int GetPendingTransactionsCount();

        /// <summary>
        /// Each On method matches the event of the same name, except that
        /// OnPendingOfflineTransactions takes a count where its event carries a string; all three
        /// return a string.
        /// </summary>
        string OnClientFailure(string errorMessage);
        string OnAuthorizationFailure(string errorMessage);
        string OnPendingOfflineTransactions(int pendingProcessingCount);
    }
}
