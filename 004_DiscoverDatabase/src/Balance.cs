/*
 * Balance entity with a database-generated Id, an amount tied to an account id, a hash, attribute
 * text, and creation and update times.
 */
using System;

namespace DatabaseService
{
    public class Balance
    {
        public int Id { get; set; }

        public decimal Amount { get; set; }

        public string Hash { get; set; }

        public string AccountId { get; set; }

        public string Attributes { get; set; }

        public DateTime LastUpdated { get; set; }

        public DateTime Created { get; set; }
    }
}
