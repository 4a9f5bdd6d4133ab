/*
 * Transaction entity with a database-generated Id. Most of its data is kept as free text: the ids,
 * type, method, card input, request, result, sale and stored-value details. The counters, flags,
 * LastAttempt and Status record how attempts went.
 */
using System;

namespace DatabaseService
{
    public class Transaction
    {
        public int Id { get; set; }

        public string TransactionId { get; set; }

        public string TransactionId2 { get; set; }

        public DateTime TransactionDate { get; set; }

        public string TransactionType { get; set; }

        public string TransactionMethod { get; set; }

        public string CardSwipeData { get; set; }

        public string TransactionData { get; set; }

        public string TransactionResult { get; set; }

        public string SaleData { get; set; }

        public string StoredValueInfo { get; set; }

        public decimal ReloadAmount { get; set; }

        public string Barcode { get; set; }

        public string BadgeNum { get; set; }

        public string Token { get; set; }

        public int ReloadTransactionId { get; set; }

        /// <summary>
        /// An unset count is zero, and an unset LastAttempt, being a non-nullable DateTime, is
        /// DateTime.MinValue.
        /// </summary>
        public int NumberOfAttempts { get; set; }

        public bool Offline { get; set; }

        public bool InsufficientFunds { get; set; }

        public DateTime LastAttempt { get; set; }

        public string Status { get; set; }
    }
}
