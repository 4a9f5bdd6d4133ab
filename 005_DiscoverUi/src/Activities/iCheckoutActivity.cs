/*
 * Contract for a session activity that runs a checkout: Checkout starts it, card, barcode and
 * badge input arrive through handler-shaped methods, and results come back through events carrying
 * the TransactionDto.
 */
using CreditHandler;
using DeviceService.Devices;
using SessionService;
using System;

namespace Discover.Ui.Activities
{
    public interface iCheckoutActivity : iSessionActivity
    {
        event EventHandler<TransactionDto> CheckoutFailed;
        event EventHandler<TransactionDto> CheckoutSuccess;

        TransactionDto Transaction { get; }

        /// <summary>
        /// Invoked when the SVC or Credit Card has vended an item for this transaction
        /// </summary>
        event EventHandler<CheckoutVendStatus> CheckoutVending;

        void Checkout();
        /// <summary>
        /// These take (object sender, value), matching the EventHandler&lt;T&gt; shape, so they can
        /// be subscribed directly to events of that type.
        /// </summary>
        void MagneticStripeReader_MagstripeScanned(object sender, CardData cardData);
        void BarcodeScanner_BarcodeScanned(object sender, string barcode);
        event EventHandler<CardReadErrorTypes> CardReadError;

        void RfidReader_BadgeScanned(object sender, string badgeNum);
        void SetOffline();
        void SetTransactionTimedOut();
    }
}
