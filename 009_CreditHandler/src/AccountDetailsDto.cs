/*
 * Holds an account's id, active flag, aliases, and its available, current and points balances.
 */
namespace CreditHandler
{
    public class AccountDetailsDto
    {
        public string account_Id { get; set; }
        public bool active { get; set; }
        public string[] aliases { get; set; }
        public decimal available_balance { get; set; }
        public decimal current_balance { get; set; }
        public int points_balance { get; set; }
    }
}
