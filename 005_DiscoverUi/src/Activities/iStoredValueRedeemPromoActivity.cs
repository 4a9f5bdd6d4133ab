/*
 * Session activity that redeems a promotion code: Redeem takes the code, BarcodeScanned passes on
 * scanned strings, and success or failure events return a TransactionDto.
 */
using CreditHandler;
using SessionService;
using System;

namespace Discover.Ui.Activities
{
    public interface iStoredValueRedeemPromoActivity : iSessionActivity
    {
        void SetInfoTransaction(TransactionDto infoTransaction);

        event EventHandler<string> BarcodeScanned;

        event EventHandler<TransactionDto> RedeemPromoSuccess;
        event EventHandler<TransactionDto> RedeemPromoFailure;

        void Redeem(string promoCode);
    }
}
