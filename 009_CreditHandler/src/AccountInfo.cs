/*
 * Carries an account id, balance, email and a string-keyed Attributes dictionary, which stays null
 * until a caller assigns one.
 */
using System.Collections.Generic;

namespace CreditHandler
{
    public class AccountInfo
    {
        public string AccountId { get; set; }
        public decimal Balance { get; set; }
        public string Email { get; set; }

        public Dictionary<string, string> Attributes { get; set; }
    }
}
