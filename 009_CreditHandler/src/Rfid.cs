/*
 * Approves badge purchases against a per-badge limit on items per day that is stored in the
 * database. ProcessTransaction accepts only AUTH_PURCHASE, tags the sale with the badge payment
 * type, and hands it to BadgePurchase. BadgePurchase adds today's item count already sold on the
 * badge to this sale's item count, and compares the sum with VendLimit. Approval writes sales
 * rows, and each outcome of BadgePurchase ends with SaveToDb.
 */
using DatabaseService;
using NLog;
using System;
using System.Collections.Generic;
using ConfigurationService;
using DeviceService.Devices;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Linq;

namespace CreditHandler
{
    public class Rfid : iCreditHandlerClient
    {
        /// <summary>
        /// Static, so one logger is shared by every instance.
        /// </summary>
        private static NLog.Logger logger = LogManager.GetCurrentClassLogger();
        public string StoredValueName { get; private set; }
       
        public Rfid()
        {       
            StoredValueName = "Badge";
        }

        public void BatchTransactions(List<TransactionDto> transactions)
        {
            
        }

        public bool IsBarcodePayment(string barcode)
        {
            return false;
        }

        public bool HasBarcodePayment()
        {
            return false;
        }

        /// <summary>
        /// Badge transactions need no card classification, so this does nothing.
        /// </summary>
        public void GetCardDataType(CardData cardData)
        {
           
        }

        public void ProcessTransaction(TransactionDto transaction)
        {                       
            transaction.NewAttempt();
            if (transaction.TransactionType == TransactionType.AUTH_PURCHASE)
            {
                // Set before BadgePurchase, so sales rows written on approval carry the badge
                // payment type.
                transaction.Sale.PaymentTypeId = PaymentTypes.BADGENUMBER;
                BadgePurchase(transaction);
            }
            else
            {
                logger.Error($"Heartland - Transaction Type: {transaction.TransactionType.ToString()} - is unknown");
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                transaction.SaveToDb();
            }
        }

        /// <summary>
        /// Limits are counted in items (SaleItems quantities), not money.
        /// </summary>
        private void BadgePurchase(TransactionDto transaction)
        {

            decimal transactionTotal = transaction.GetGrandTotal();

            // The context is disposed at the end of this block; SaveToDb runs after it.
            using (EfDbContext dbContext = new EfDbContext())
            {


                Badge badge = dbContext.Badges.Where(x => x.BadgeNum == transaction.BadgeNum).FirstOrDefault();
                if (badge != null)
                {
                    // Counts item quantities on this badge's sales dated after midnight today;
                    // ToList loads those sales before SaleItems are summed in memory.
                    int currentUsage = dbContext.Sales.Where(x => x.BadgeNum == transaction.BadgeNum && x.TransactionDate > DateTime.Today).ToList().Select(x => x.SaleItems.Sum(y => y.Quantity)).Sum();

                    int quantity = transaction.Sale.SaleItems.Sum(x => x.Quantity);

                    // Example: limit 5, 3 items already sold today and 2 in this sale gives 5,
                    // which is approved with 0 remaining; a sale of 3 gives 6, which is declined
                    // with 2 shown as remaining.
                    if (currentUsage + quantity <= badge.VendLimit)
                    {
                        transaction.TransactionResult = $"Vend Amount: {quantity} New Remaining Balance: {badge.VendLimit - (currentUsage + quantity)} - Transaction Approved, Vending Limit: {badge.VendLimit}";
                        transaction.Sale.BadgeNum = transaction.BadgeNum;
                        // The id is the current Unix time in whole seconds, computed in UTC and
                        // cast to int.
                        transaction.TransactionId = ((int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString();
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        transaction.SaveSalesToDB();

                    }
                    else
                    {
                        transaction.TransactionResult = $"Vend Amount: {quantity} exceeds Current Balance: {badge.VendLimit - currentUsage} - Transaction Declined, Insufficient Vends Remaining in Time Period";
                        // A declined limit is reported through the InsufficientFunds flag, the
                        // same as an unknown badge below.
                        transaction.InsufficientFunds = true;
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    }
                }
                else
                {
                    transaction.TransactionResult = $"Invalid BadgeNum {transaction.BadgeNum} - Transaction Declined";
                    transaction.InsufficientFunds = true;
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                }
            }
            // Runs for every outcome, including declines that write no sales rows.
            transaction.SaveToDb();
        }

        public bool HasPromotionCodes()
        {
            return false;
        }
        public bool HasFingerprint()
        {
            return false;
        }

        public bool HasOfflineCC()
        {
            return false;
        }

        public bool HasNFC()
        {
            return false;
        }

        public bool DeviceDriven()
        {
            return false;
        }

        public bool HasAccountManagement()
        {
            return false;
        }
    }
}
