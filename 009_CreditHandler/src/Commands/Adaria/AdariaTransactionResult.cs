/*
 * Outcome codes for a transaction; ERROR stands apart at 99.
 */
using NLog;

namespace CreditHandler.Commands.Adaria
{
    public enum AdariaTransactionResult
    {
        SUCCESS = 1,
        DECLINED = 2,
        CANCELLED = 3,
        TIMEOUT = 4,
        ERROR = 99,
    }
}
