/*
 * Command and result codes for the swipe device; both use 99 for ERROR, but HEARTBEAT and
 * CARDSWIPE have different values in each enum.
 */
using NLog;

namespace CreditHandler.Commands.Swipe
{
    public enum SwipeTransactionCommand
    {
        SALE = 1,
        CANCEL = 2,
        STATUS = 3,
        REBOOT = 4,
        CARDSWIPE = 5,
        BARCODE = 6,
        HEARTBEAT = 7,
        ERROR = 99,
    }

    public enum SwipeTransactionResult
    {
        SUCCESS = 1,
        DECLINED = 2,
        CANCELLED = 3,
        TIMEOUT = 4,
        HEARTBEAT = 5,
        CARDSWIPE = 6,
        ERROR = 99,
    }
}
