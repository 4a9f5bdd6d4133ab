/*
 * Drives the payment step of a kiosk purchase. While focused, it listens to the barcode scanner,
 * the card reader (with NFC when both the reader and the credit handler support it), the
 * fingerprint scanner and, for one client type, stored-value card swipes. Any accepted payment
 * input fills in the shared Transaction and calls Checkout. Checkout detaches all listeners,
 * builds the Sale from the current shopping cart, applies tiered pricing, subscribes to the
 * transaction's property changes and hands it to the credit handler. The outcome arrives later as
 * a Status change, which raises CheckoutSuccess or CheckoutFailed and then Completed;
 * SetTransactionTimedOut and SetOffline are the other exits.
 */
namespace SessionService
{
    using CreditHandler;
    using DeviceService;
    using DeviceService.Devices;
    using Kiosk.Database;
    using ShoppingCartService;
    using System;
    using System.Linq;

    /// <summary>
    /// Holds one TransactionDto at a time; the constructor and Complete both replace it with an
    /// empty user purchase, so card swipes, barcodes or tokens from a finished checkout do not
    /// carry into the next one.
    /// </summary>
    public class CheckoutActivity : iCheckoutActivity
    {
        private const string ACTIVITY_NAME = nameof(CheckoutActivity);

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private iBarcodeScanner barcodeScanner;
        private iMagneticStripeReader magneticStripeReader;
        private iFingerprintScanner fingerprintScanner;

        private iSessionService sessionService;
        private iCreditHandlerService creditHandler;
        private iDeviceService deviceService;
        private FingerprintService.iFingerprintService fingerprintService;
        private iShoppingCartService shoppingCartService;

        /// <summary>
        /// Accumulates card swipes, barcode, token and sale for the current attempt, and every
        /// handler here reads and writes this one instance until Complete replaces it.
        /// </summary>
        public TransactionDto Transaction { get; set; }

        public event EventHandler<TransactionDto> CheckoutFailed;

        public event EventHandler<TransactionDto> CheckoutSuccess;

        public event EventHandler Completed;

        public CheckoutActivity(iSessionService sessionService, iDeviceService deviceService, iCreditHandlerService creditHandler, FingerprintService.iFingerprintService fingerprintService, iShoppingCartService shoppingCartService)
        {
            this.sessionService = sessionService;
            this.creditHandler = creditHandler;
            this.deviceService = deviceService;
            this.fingerprintService = fingerprintService;
            this.shoppingCartService = shoppingCartService;
            // Starts completed so the activity reads as idle until Focus clears the flag.
            this.IsCompleted = true;
            this.Transaction = new TransactionDto { TransactionType = TransactionType.USERPURCHASE };
        }

        public void Focus()
        {
            logger.Info($"CheckoutActivity Focus - Attaching BCS/MSR/FP");
            this.IsFocused = true;
            this.IsCompleted = false;

            // Devices are fetched again on each Focus and kept in fields so Unfocus detaches from
            // the same instances.
            barcodeScanner = deviceService.GetDevice<iBarcodeScanner>();
            barcodeScanner.BarcodeScanned += BarcodeScanner_BarcodeScanned;
            magneticStripeReader = (iMagneticStripeReader)deviceService?.GetDevice<iMagneticStripeReader>();
            magneticStripeReader.MagstripeScanned += MagneticStripeReader_MagstripeScanned;
            // NFC is started only when the card reader also implements the NFC interface, reports
            // NFC enabled and the credit handler supports NFC; Unfocus repeats the same test
            // before stopping it, so start and stop stay paired.
            if (magneticStripeReader is iNfcReader)
            {
                if (((iNfcReader)magneticStripeReader).IsNFCEnabled() && this.creditHandler.HasNFC())
                {
                    ((iNfcReader)magneticStripeReader).StartNFC();
                }
            }
            fingerprintScanner = (iFingerprintScanner)deviceService?.GetDevice<iFingerprintScanner>();
            fingerprintScanner.FingerprintScanned += FingerPrintScanner_FingerPrintScanned;

            // Stored-value swipes arrive through an event on this client type rather than through
            // the card reader, so they are subscribed only when the client is that type.
            if (this.creditHandler.Client is CastlesPay)
            {
                ((CastlesPay)this.creditHandler.Client).StoredValueCardSwiped += CheckoutActivity_StoredValueCardSwiped;
            }
        }

        /// <summary>
        /// Reverses every subscription made in Focus and relies on Focus having set the device
        /// fields; Checkout calls it first so further scans cannot start a second submission while
        /// one is pending.
        /// </summary>
        public void Unfocus()
        {
            logger.Info("CheckoutActivity Unfocus - Detaching BCS/MSR/FP");
            this.IsFocused = false;

            barcodeScanner.BarcodeScanned -= BarcodeScanner_BarcodeScanned;
            magneticStripeReader.MagstripeScanned -= MagneticStripeReader_MagstripeScanned;
            if (magneticStripeReader is iNfcReader)
            {
                if (((iNfcReader)magneticStripeReader).IsNFCEnabled() && this.creditHandler.HasNFC())
                {
                    ((iNfcReader)magneticStripeReader).StopNFC();
                }
            }
            fingerprintScanner.FingerprintScanned -= FingerPrintScanner_FingerPrintScanned;

            if (this.creditHandler.Client is CastlesPay)
            {
                ((CastlesPay)this.creditHandler.Client).StoredValueCardSwiped -= CheckoutActivity_StoredValueCardSwiped;
            }
        }

        /// <summary>
        /// Marks the activity finished and discards the current transaction, so the next Focus
        /// starts from an empty purchase.
        /// </summary>
        public void Complete()
        {
            this.IsCompleted = true;
            this.Transaction = new TransactionDto { TransactionType = TransactionType.USERPURCHASE };
        }

        /// <summary>
        /// Wraps the card number in CardData flagged as stored value, using it for both Track2
        /// fields so a non-empty number passes the Track2Masked check and follows the normal swipe
        /// path into Checkout.
        /// </summary>
        private void CheckoutActivity_StoredValueCardSwiped(object sender, string storedValueCardNumber)
        {
            this.MagneticStripeReader_MagstripeScanned(sender, new CardData { CardType = CardType.StoredValue, Track2 = storedValueCardNumber, Track2Masked = storedValueCardNumber });
        }

        /// <summary>
        /// Reports activity to the session first, even for a bad read, then proceeds only when
        /// masked track 2 data is present; the credit handler is given the CardData before it is
        /// recorded.
        /// </summary>
        public void MagneticStripeReader_MagstripeScanned(object sender, CardData cardData)
        {
            sessionService.ActivityDetected(this, $"{nameof(CheckoutActivity)} OnActivity - MSR Swipe Read");

            if (!string.IsNullOrEmpty(cardData.Track2Masked))
            {
                logger.Warn("CheckoutActivity - MagneticStripeReader detected card swipe, cart is eligible for checkout");

                this.creditHandler.GetCardDataType(cardData);

                // Swipes are appended rather than replacing earlier ones; the list lives on the
                // transaction until Complete or the constructor creates a new one.
                this.Transaction.CardSwipes.Add(cardData);
                this.Transaction.TransactionMethod = TransactionMethod.MAGSTRIPE;
                Checkout();
            }
            else
            {
                logger.Error("CheckoutActivity - Missing Track2 Mask Data - unable to determine card type");
            }
        }

        /// <summary>
        /// A barcode counts as payment only when it matches no product and the credit handler
        /// recognises it as a payment barcode; a product barcode scanned here is logged and
        /// ignored. Exceptions from the lookup or from Checkout are caught and logged so they do
        /// not escape into the scanner's event.
        /// </summary>
        public void BarcodeScanner_BarcodeScanned(object sender, string barcode)
        {
            sessionService.ActivityDetected(this, $"{nameof(CheckoutActivity)} OnActivity - Barcode Scanned");
            try
            {
                if (!IsProductBarcode(barcode) && creditHandler.IsBarcodePayment(barcode))
                {
                    logger.Info("CheckoutActivity - Payment Barcode detected, cart is eligible to checkout");
                    this.Transaction.Barcode = barcode;
                    this.Transaction.TransactionMethod = TransactionMethod.PAYMENTBARCODE;
                    Checkout();
                }
                else
                {
                    logger.Info("CheckoutActivity - Invalid payment barcode Scanned " + barcode);
                }
            }
            catch (Exception e)
            {
                logger.Error(e, $"{nameof(CheckoutActivity)} Error: An unhandled exception occurred while scanning barcodes");
            }
        }

        /// <summary>
        /// The fingerprint template is matched against enrolled fingerprints; on a match the user's
        /// id and stored token data become the payment credential, otherwise nothing changes and
        /// the activity stays focused for another attempt.
        /// </summary>
        public void FingerPrintScanner_FingerPrintScanned(object sender, FingerprintData fingerprintData)
        {
            sessionService.ActivityDetected(this, $"{nameof(CheckoutActivity)} OnActivity - Fingerprint Scanned");

            Fingerprint identifiedUser = fingerprintService.IdentifyFingerprint(fingerprintData.Fmd);
            if (identifiedUser != null)
            {
                logger.Info($"CheckoutActivity - FingerprintScanned - Successful scan & lookup - proceeding to checkout");
                this.Transaction.TransactionMethod = TransactionMethod.FINGERPRINT;
                this.Transaction.TokenIdentity = identifiedUser.Id.ToString();
                this.Transaction.Token = identifiedUser.TokenData;
                Checkout();
            }
            else
            {
                logger.Warn("CheckoutActivity - FingerprintScanned - Successful scan, lookup, match failed");
            }
        }

        /// <summary>
        /// Returns true only for an exact entry in some product's comma-separated barcode list. The
        /// database filter is a substring match that narrows candidates, and the in-memory step
        /// strips spaces and splits on commas to reject partial hits. Example: with Barcodes "123,
        /// 4567", scanning "456" passes the substring filter, but the split list ["123","4567"]
        /// does not contain it, so the result is false. Empty input or any exception yields false.
        /// </summary>
        private bool IsProductBarcode(string barcode)
        {
            bool isProductBarcode = false;
            try
            {
                if (!string.IsNullOrEmpty(barcode))
                {
                    using (var context = new EfDbContext())
                    {
                        var productBarcodes = context.Products.Where(x => x.Barcodes.Contains(barcode)).ToList();
                        if (productBarcodes.Any())
                        {
                            isProductBarcode = productBarcodes.Where(p => p.Barcodes.Replace(" ", string.Empty).Split(',').Contains(barcode)).Any();
                        }
                    }
                }
                else
                {
                    logger.Error($"{nameof(CheckoutActivity)} IsProductBarcode - An empty barcode was submitted, cannot succeed");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, $"{nameof(CheckoutActivity)} IsProductBarcode - An unhandled exception has occurred");
            }
            return isProductBarcode;
        }

        /// <summary>
        /// Order matters: listeners are detached before the sale is built so no further input
        /// alters the transaction, the cart is converted into sale items, pricing is applied, and
        /// the status subscription is added before submission so a status change raised during
        /// SubmitTransaction is still seen.
        /// </summary>
        public void Checkout()
        {
            sessionService.ActivityDetected(this, nameof(this.Checkout));
            Unfocus();

            // Payment type is stored value when the transaction yields a stored-value card number,
            // otherwise credit.
            this.Transaction.Sale = new Sale
            {
                TransactionDate = DateTime.UtcNow,
                SaleItems = shoppingCartService.GetShoppingCart().ToSaleItems(),
                PaymentTypeId = string.IsNullOrEmpty(this.Transaction.GetStoredValueCardNumber()) ? PaymentType.CREDIT : PaymentType.STOREDVALUE,
            };

            this.Transaction.ApplyTieredPricing();
            this.Transaction.PropertyChanged += Transaction_PropertyChanged;
            this.creditHandler.SubmitTransaction(Transaction);
        }

        public bool IsFocused { get; private set; }

        public bool IsCompleted { get; set; }

        /// <summary>
        /// Returns true, unlike the other activities in this namespace, which all return false.
        /// </summary>
        public bool HasTimer { get { return true; } }

        /// <summary>
        /// Unsubscribes first so setting TIMEDOUT does not also raise CheckoutFailed and Completed
        /// through Transaction_PropertyChanged. It then saves the timed-out transaction and submits
        /// a separate timeout transaction that reuses the method and sale and takes TransactionId2
        /// as its id. Completed is raised exactly once, at the end.
        /// </summary>
        public void SetTransactionTimedOut()
        {
            logger.Warn("CheckoutActivity SetTransactionTimedOut - CC transaction timed out, OfflineCC disabled");
            Transaction.PropertyChanged -= Transaction_PropertyChanged;

            Transaction.Status = CreditHandlerTransactionStatus.TIMEDOUT;
            Transaction.SaveToDb();

            var transactionTimeout = new TransactionDto
            {
                TransactionType = TransactionType.TIMEOUTNORECEIPTOFFLINE,
                TransactionMethod = this.Transaction.TransactionMethod,
                TransactionId = this.Transaction.TransactionId2,
                Sale = this.Transaction.Sale
            };

            this.creditHandler.SubmitTransaction(transactionTimeout);
            Completed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Marks the transaction offline and stops listening for status changes, so no success,
        /// failure or Completed event follows from this transaction. The session gets an alert with
        /// its id, method and grand total formatted as currency.
        /// </summary>
        public void SetOffline()
        {
            Transaction.Offline = true;
            Transaction.PropertyChanged -= Transaction_PropertyChanged;
            this.sessionService.ActivityAlert("TransactionWentOffline", $"TransactionID: {this.Transaction.Id} Method:{this.Transaction.TransactionMethod.ToString()} Amount:{this.Transaction.GetGrandTotal().ToString("c")}");
        }

        /// <summary>
        /// Reacts only to Status changes. COMPLETED or APPROVED raises CheckoutSuccess, passes the
        /// shopping activity returned by GetActivity(false) to the session's Complete, unsubscribes
        /// and raises Completed. TIMEDOUT raises CheckoutFailed, unsubscribes and raises Completed.
        /// Any other status keeps the subscription and waits for the next change.
        /// </summary>
        private void Transaction_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var successFailureStatuses = new System.Collections.Generic.List<CreditHandlerTransactionStatus>
            {
                CreditHandlerTransactionStatus.COMPLETED,
                CreditHandlerTransactionStatus.APPROVED
            };

            if (e.PropertyName == nameof(Transaction.Status))
            {
                if (successFailureStatuses.Contains(Transaction.Status))
                {
                    logger.Info("CheckoutActivity Transaction Success - marking complete");
                    CheckoutSuccess?.Invoke(this, this.Transaction);
                    sessionService.Complete(this.sessionService.GetActivity<iShoppingActivity>(false));
                    // Unsubscribing before Completed means later status writes on this transaction
                    // no longer reach this handler.
                    Transaction.PropertyChanged -= Transaction_PropertyChanged;
                    Completed?.Invoke(this, EventArgs.Empty);
                }
                else if(Transaction.Status == CreditHandlerTransactionStatus.TIMEDOUT)
                {
                    logger.Info("CheckoutActivity - transaction Failure, going back to shopping");
                    CheckoutFailed?.Invoke(this, this.Transaction);
                    Transaction.PropertyChanged -= Transaction_PropertyChanged;
                    Completed?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
