using CoreConfigSrv = ConfigurationService;
using DatabaseService;
using DeviceService;
using DeviceService.Devices;
using NLog;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace CreditHandler
{
    /// <summary>
    /// Test double for iCreditHandlerClient: no device or network call is made, every capability
    /// check but account management reports false, and each transaction ends in whatever status was
    /// last configured.
    /// </summary>
    public class MockCreditHandlerClient : iCreditHandlerClient
    {
        public string StoredValueName { get; private set; }

        private CreditHandlerTransactionStatus outputStatus;
        private iCardReader msr;

        public MockCreditHandlerClient(iCardReader msr)
        {
            this.StoredValueName = "Mock Stored Value";
            // Transactions succeed until SetTransactionOutputStatus is called with another status.
            this.outputStatus = CreditHandlerTransactionStatus.SUCCESS;
            this.msr = msr;
        }

        /// <summary>
        /// Affects only transactions processed after this call; a transaction already past its
        /// delay keeps the status it was given.
        /// </summary>
        public void SetTransactionOutputStatus(CreditHandlerTransactionStatus outputStatus)
        {
            this.outputStatus = outputStatus;
        }

        /// <summary>
        /// Mock Transaction just sets the configured output status
        /// </summary>
        /// <param name="transaction"></param>
        public void ProcessTransaction(TransactionDto transaction)
        {
            // PROCESSING is saved before the delay so a caller polling the database can see the
            // in-between state.
            transaction.Status = CreditHandlerTransactionStatus.PROCESSING;
            transaction.SaveToDb();
            // Need to wait a little bit for the tests to finish and recieve the processing status.
            Task.Delay(500).Wait();
            // The final status is set on the object only and is not saved here; the caller has to
            // save it to persist the result.
            transaction.Status = outputStatus;
        }

        /// <summary>
        /// Marks the card data as a regular card.
        /// </summary>
        /// <param name="cardData"></param>
        public void GetCardDataType(CardData cardData)
        {
            // Every card is classed as a regular card, so stored-value card paths are never chosen
            // by this client.
            cardData.CardType = CardType.CARD;
        }

        /// <summary>
        /// Used to determine if the input has stored value barcode
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns> True if the barcode follows the standard for Stored Value cards.</returns>
        public bool IsBarcodePayment(string barcode)
        {
            return false;
        }

        /// <summary>
        /// Batches any un-submitted transactions
        /// </summary>
        /// <param name="transactions"></param>
        public void BatchTransactions(List<TransactionDto> transactions)
        {
        }

        /// <summary>
        /// Determines if the current client used supports barcode payments.
        /// </summary>
        /// <returns></returns>
        public bool HasBarcodePayment()
        {
            return false;
        }

        /// <summary>
        /// Determines if the current client used supports promo codes.
        /// </summary>
        /// <returns></returns>
        public bool HasPromotionCodes()
        {
            return false;
        }

        /// <summary>
        /// Determines if device supports fingerprint scanning
        /// </summary>
        /// <returns></returns>
        public bool HasFingerprint()
        {
            return false;
        }

        /// <summary>
        /// Determines if device supports offline credit cards
        /// </summary>
        /// <returns></returns>
        public bool HasOfflineCC()
        {
            return false;
        }

        /// <summary>
        /// Determines if the current client used supports NFC.
        /// </summary>
        /// <returns></returns>
        public bool HasNFC()
        {
            return false;
        }

        /// <summary>
        /// False means the caller, not the device, drives the payment flow.
        /// </summary>
        public bool DeviceDriven()
        {
            return false;
        }

        /// <summary>
        /// The only capability that reports true, so account-service paths can be exercised against
        /// this client.
        /// </summary>
        public bool HasAccountManagement()
        {
            return true;
        }
    }
}
