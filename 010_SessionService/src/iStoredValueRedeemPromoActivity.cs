/*
 * Declares a session activity contract for redeeming a promo code on a stored-value transaction,
 * reporting barcode scans and outcomes through events.
 */
using System;
using CreditHandler;

namespace SessionService
{
    public interface iStoredValueRedeemPromoActivity : iSessionActivity
    {
		void SetInfoTransaction (TransactionDto infoTransaction);
		event EventHandler<string> BarcodeScanned;
		event EventHandler<TransactionDto> RedeemPromoSuccess;
		event EventHandler<TransactionDto> RedeemPromoFailure;
		void Redeem (string promoCode);
	}
}
