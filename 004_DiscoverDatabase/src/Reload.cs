/*
 * Reload entity with a database-generated Id, an amount, a payment type and identifiers;
 * ProcessedDate stays null until set.
 */
using System;

namespace DatabaseService
{
    public class Reload
    {
        public int Id { get; set; }

        public string TransactionId { get; set; }

        public DateTime TransactionDate { get; set; }

        public decimal ReloadAmount { get; set; }

        public PaymentType PaymentTypeId { get; set; }

        public string PaymentTransactionId { get; set; }

        public DateTime? ProcessedDate { get; set; }
    }
}
