/*
 * Outcome part of a ResponseDTO: a pass flag, a numeric status and message, two decimal balances,
 * units, a special field label and value, and receipt text; it has no logic.
 */
namespace CreditHandler
{
    public class ResultDTO
    {
        public bool TransactionPass { get; set; }
        public int Status { get; set; }
        public string StatusMessage { get; set; }
        public decimal BalancePlusCredit { get; set; }
        public decimal BalanceNoCredit { get; set; }
        public int Units { get; set; }
        public string SpecialFieldLabel { get; set; }
        public string SpecialFieldValue { get; set; }
        public string Receipt { get; set; }
        public bool SpecialFieldIsDescriptionValueMoneyAmount { get; set; }
    }
}
