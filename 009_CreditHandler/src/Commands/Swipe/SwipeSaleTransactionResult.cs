/*
 * Outcome codes for a swipe sale, with an explicit number for each outcome.
 */
namespace CreditHandler.Commands.Swipe
{
    public enum SwipeSaleTransactionResult
    {
        /// <summary>
        /// Numbering starts at 1, so a default 0 value matches no member.
        /// </summary>
        SUCCESS = 1,
        DECLINED = 2,
        CANCELLED = 3,
        TIMEOUT = 4,
        ERROR = 99,
    }
}
