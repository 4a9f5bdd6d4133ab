/*
 * Fingerprint entity with a database-generated Id, linking token and FMD data to an Identity and
 * an AccountId, with creation and last-access times.
 */
using System;

namespace DatabaseService
{
    public class Fingerprint
    {
        public int Id { get; set; }

        public string TokenData { get; set; }

        public string Identity { get; set; }

        public string FmdData { get; set; }

        public string AccountId { get; set; }

        public DateTime Created { get; set; }

        public DateTime LastAccessed { get; set; }
    }
}
