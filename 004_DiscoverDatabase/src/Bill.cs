/*
 * Bill entity with a database-generated Id, a denomination and an acceptance time; the collection
 * and processed dates stay null until set.
 */
using System;

namespace DatabaseService
{
    public class Bill
    {
        public int Id { get; set; }

        public DateTime AcceptedDate { get; set; }

        public string TransactionId { get; set; }

        public decimal Denomination { get; set; }

        public DateTime? CollectionDate { get; set; }

        public DateTime? ProcessedDate { get; set; }
    }
}
