/*
 * Drives the payment step of a sale. While focused it listens to the barcode scanner, RFID reader,
 * card reader and, for swipe-capable credit clients, the client's own swipe event; the first
 * usable input records the payment method on Transaction and calls Checkout. Checkout builds the
 * Sale, applies tiered pricing, waits up to ten seconds for a CheckoutSuccess subscriber, then
 * submits the transaction to the credit handler. The outcome arrives through Transaction's
 * PropertyChanged: an approved or confirmed Status triggers vending, the success event, session
 * completion and a UDP sale message, and a negative response raises CheckoutFailed. SetOffline and
 * SetTransactionTimedOut are the other ways a submitted transaction ends, and Complete resets the
 * state for the next customer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.ComponentModel;
using DeviceService.Devices;
using CreditHandler;
using SessionService;
using DatabaseService;
using ShoppingCartService;
using UCBMonitorService;
using UdpMessageService;
using NLog;
using ConfigurationService;

namespace Discover.Ui.Activities
{
    public class CheckoutActivity : iCheckoutActivity
    {
        private const string ACTIVITY_NAME = "CheckoutActivity";
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Lets only the first payment input start a checkout. Checkout clears it and only Complete
        /// sets it back to true, so later scans are logged and ignored.
        /// </summary>
        private bool canCheckout;
        private iBarcodeScanner barcodeScanner;
        private iCardReader magneticStripeReader;
        private iRfidReader rfidReader;
        /// <summary>
        /// Guards changes to checkoutSuccess together with listenerTimeout and the listenerRegister
        /// signal, so a subscription made during Checkout's wait updates all three at once.
        /// </summary>
        private readonly object checkoutLock = new object();
        private iSessionService sessionService;
        private iCreditHandlerService creditHandler;
        private DeviceService.iDeviceService deviceService;
        private iUCBMonitorService ucbMonitorService;
        private iShoppingCartService shoppingCartService;
        private iUdpMessageService udpMessageService;
        private iConfigurationService configurationService;
        private List<int> revendList;
        /// <summary>
        /// Signalled whenever a CheckoutSuccess handler is added. Checkout resets it and then
        /// blocks on it, so a consumer of the success result exists before the transaction is
        /// submitted.
        /// </summary>
        private AutoResetEvent listenerRegister;
        /// <summary>
        /// Checkout sets this to true before it waits, and a new subscription clears it. If it is
        /// still true after the wait, nobody subscribed in time.
        /// </summary>
        private bool listenerTimeout;
        private event EventHandler<TransactionDto> checkoutSuccess;
        public event EventHandler<TransactionDto> CheckoutFailed;
        /// <summary>
        /// Custom accessors make subscribing also clear listenerTimeout and release a Checkout
        /// waiting on listenerRegister. Removing a handler sends no signal.
        /// </summary>
        public event EventHandler<TransactionDto> CheckoutSuccess
        {
            add
            {
                lock (checkoutLock)
                {
                    checkoutSuccess += value;
                    listenerTimeout = false;
                    listenerRegister.Set();
                }
            }
            remove
            {
                lock (checkoutLock)
                {
                    checkoutSuccess -= value;
                }
            }
        }
        public event EventHandler<CheckoutVendStatus> CheckoutVending;
        public event EventHandler<CardReadErrorTypes> CardReadError;
        public event EventHandler Completed;

        public TransactionDto Transaction { get; set; }
        public bool IsFocused { get; private set; }
        public bool IsCompleted { get; set; }
        /// <summary>
        /// Reports that this activity has a timer, unlike the idle and device test activities,
        /// which return false.
        /// </summary>
        public bool HasTimer { get { return true; } }

        public CheckoutActivity(iSessionService sessionService, DeviceService.iDeviceService deviceService, iCreditHandlerService creditHandler, iUCBMonitorService ucbMonitorService, iShoppingCartService shoppingCartService, iUdpMessageService udpMessageService, iConfigurationService configurationService)
        {
            this.sessionService = sessionService;
            this.creditHandler = creditHandler;
            this.deviceService = deviceService;
            this.ucbMonitorService = ucbMonitorService;
            this.shoppingCartService = shoppingCartService;
            this.udpMessageService = udpMessageService;
            this.configurationService = configurationService;

            // Starts in the ready state: checkout allowed, marked completed, with a fresh
            // entry-request transaction. This is the same state Complete restores.
            canCheckout = true;
            IsCompleted = true;
            Transaction = new TransactionDto { TransactionType = TransactionType.ENTRY_REQUEST };
            revendList = new List<int>();
            listenerRegister = new AutoResetEvent(false);
            listenerTimeout = false;
        }

        /// <summary>
        /// Attaches the payment input handlers and starts EMV on readers that support it. Each
        /// Focus adds the handlers again, so it must be balanced by Unfocus before the next Focus.
        /// </summary>
        public void Focus()
        {
            logger.Info("CheckoutActivity Focus - Attaching BCS/MSR/FP");

            IsFocused = true;
            IsCompleted = false;

            barcodeScanner = deviceService.GetDevice<iBarcodeScanner>();
            barcodeScanner.BarcodeScanned += BarcodeScanner_BarcodeScanned;

            rfidReader = deviceService.GetDevice<iRfidReader>();
            rfidReader.BadgeScanned += RfidReader_BadgeScanned;

            magneticStripeReader = deviceService?.GetDevice<iCardReader>();
            magneticStripeReader.CardRead += MagneticStripeReader_MagstripeScanned;
            magneticStripeReader.CardReadError += MagneticStripeReader_CardReadError;
            if (magneticStripeReader is iEmvReader)
            {
                (magneticStripeReader as iEmvReader).StartEmv();
            }
            // A swipe-capable or CastlesPay credit client reports card swipes itself. Those swipes
            // go to the same handler as reader swipes.
            if (creditHandler.Client is iCreditHandlerSwipe || creditHandler.Client is CastlesPay)
            {
                (creditHandler.Client as iCreditHandlerSwipe).CardSwiped += MagneticStripeReader_MagstripeScanned;
            }
        }

        /// <summary>
        /// A failed card read passes the error type to listeners and then ends the activity through
        /// Completed.
        /// </summary>
        private void MagneticStripeReader_CardReadError(object sender, CardReadErrorTypes e)
        {
            CardReadError?.Invoke(this, e);
            Completed?.Invoke(this, EventArgs.Empty);
        }

        public void Unfocus()
        {
            logger.Info("CheckoutActivity Unfocus - Detaching BCS/MSR/FP");

            IsFocused = false;

            barcodeScanner.BarcodeScanned -= BarcodeScanner_BarcodeScanned;

            rfidReader.BadgeScanned -= RfidReader_BadgeScanned;

            magneticStripeReader.CardRead -= MagneticStripeReader_MagstripeScanned;
            magneticStripeReader.CardReadError -= MagneticStripeReader_CardReadError;
            if (magneticStripeReader is iEmvReader)
            {
                (magneticStripeReader as iEmvReader).StopEmv();
            }
            if (creditHandler.Client is iCreditHandlerSwipe)
            {
                (creditHandler.Client as iCreditHandlerSwipe).CardSwiped -= MagneticStripeReader_MagstripeScanned;
            }
        }

        /// <summary>
        /// Re-enables input handling and replaces Transaction with a new entry request. A later
        /// Checkout therefore starts from an empty transaction rather than from the previous sale's
        /// swipes and items.
        /// </summary>
        public void Complete()
        {
            canCheckout = true;
            IsCompleted = true;
            Transaction = new TransactionDto { TransactionType = TransactionType.ENTRY_REQUEST };
        }

        /// <summary>
        /// Accepts a swipe only while checkout is allowed and the card has masked track 2 data. The
        /// credit handler classifies the card, the swipe is appended to Transaction.CardSwipes, and
        /// Checkout runs. Exceptions are logged and swallowed so they do not escape into the device
        /// event.
        /// </summary>
        public void MagneticStripeReader_MagstripeScanned(object sender, CardData cardData)
        {
            sessionService.ActivityDetected(this, "CheckoutActivity OnActivity - MSR Swipe Read");
            try
            {
                if (canCheckout)
                {
                    if (!String.IsNullOrEmpty(cardData.Track2Masked))
                    {
                        logger.Warn("CheckoutActivity - MagneticStripeReader detected card swipe, cart is eligible for checkout");

                        // Called for its effect on the card data and its return is not used;
                        // IdleActivity likewise reads CardType only after this call.
                        creditHandler.GetCardDataType(cardData);
                        Transaction.CardSwipes.Add(cardData);
                        Transaction.TransactionMethod = TransactionMethod.MAGSTRIPE_READER;

                        Checkout();
                    }
                    else
                    {
                        logger.Error("CheckoutActivity - Missing Track2 Mask Data - unable to determine card type");
                    }
                }
                else
                {
                    logger.Warn("CheckoutActivity - MagneticStripeReader - additional scan after checkout started - ignoring");
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex, "CheckoutActivity Error: An unhandled exception occurred while msr read");

            }
        }

        /// <summary>
        /// A barcode counts as payment only if it matches no product and the credit handler
        /// recognises it as a payment barcode. For a Swipe client it is sent as a loyalty barcode
        /// and Checkout is not called here; any other client checks out immediately.
        /// </summary>
        public void BarcodeScanner_BarcodeScanned(object sender, string barcode)
        {
            sessionService.ActivityDetected(this, "CheckoutActivity OnActivity - Barcode Scanned");
            try
            {
                if (canCheckout)
                {
                    // For example, a code found in a product's barcode list is only logged, even
                    // if IsBarcodePayment would accept it.
                    if (!IsProductBarcode(barcode) && creditHandler.IsBarcodePayment(barcode))
                    {
                        logger.Info("CheckoutActivity - Payment Barcode detected, cart is eligible to checkout");

                        Transaction.Barcode = barcode;
                        Transaction.TransactionMethod = TransactionMethod.BARCODE;
                        if (creditHandler.Client is Swipe)
                        {
                            (creditHandler.Client as Swipe).SendLoyaltyBarcode(barcode);
                        }
                        else
                        {
                            Checkout();
                        }
                    }
                    else
                    {
                        logger.Info("CheckoutActivity - Invalid payment barcode Scanned " + barcode);
                    }
                }
                else
                {
                    logger.Warn("CheckoutActivity - BarcodeScanned - additional scan after checkout started - ignoring");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "CheckoutActivity Error: An unhandled exception occurred while scanning barcodes");
            }
        }

        /// <summary>
        /// Badge scans are not validated: any badge number, including an empty one, starts a
        /// checkout while checkout is allowed.
        /// </summary>
        public void RfidReader_BadgeScanned(object sender, string badgeNum)
        {
            sessionService.ActivityDetected(this, "CheckoutActivity OnActivity - Rfid Badge Scanned");
            try
            {
                if (!canCheckout)
                {
                    logger.Warn("CheckoutActivity - RfidReader - additional scan after checkout started - ignoring");
                    return;
                }
                logger.Info("CheckoutActivity - Payment Barcode detected, cart is eligible to checkout");

                Transaction.BadgeNum = badgeNum;
                Transaction.TransactionMethod = TransactionMethod.BADGE;

                Checkout();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "CheckoutActivity Error: An unhandled exception occurred while scanning rfidbadge");
            }
        }

        /// <summary>
        /// Matches in two stages. The query finds products whose Barcodes text contains the code as
        /// a substring, and each candidate's list is then split on commas, after removing spaces,
        /// to require an exact entry. Example: with Barcodes "12345, 678", scanning "234" passes
        /// the query but fails the split, while "678" matches. Empty input and any exception both
        /// return false.
        /// </summary>
        private bool IsProductBarcode(string barcode)
        {
            var isProductBarcode = false;

            try
            {
                if (!String.IsNullOrEmpty(barcode))
                {
                    using (EfDbContext context = new EfDbContext())
                    {
                        var quickCheckList = context.Products.Where(x => x.Barcodes.Contains(barcode)).ToList();

                        if (quickCheckList.Any())
                        {
                            isProductBarcode = quickCheckList.Where(p => p.Barcodes.Replace(" ", String.Empty).Split(',').Contains(barcode)).Any();
                        }
                    }
                }
                else
                {
                    logger.Error("CheckoutActivity IsProductBarcode - An empty barcode was submitted, cannot succeed");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "CheckoutActivity IsProductBarcode - An unhandled exception has occurred");
            }

            return isProductBarcode;
        }

        /// <summary>
        /// Vends each cart slot selection in turn. For each positive slot number it raises
        /// CheckoutVending with the running count and pauses one second. When the slot exists in
        /// the planogram it also checks inventory, reports a sale of that slot to the UCB monitor
        /// at zero price, and alerts if the slot is out of stock. It blocks the calling thread, so
        /// three selections take at least three seconds.
        /// </summary>
        public void Vend()
        {
            var cartItems = shoppingCartService.GetShoppingCart();

            logger.Info("UCB products found on checkout, attempting to vend . . .");

            try
            {
                using (EfDbContext context = new EfDbContext())
                {
                    var cnt = 0;
                    // Counts every slot entry, including non-positive ones that are skipped below.
                    // Example: slots {5, 0, 7} give TotalCount 3, but the last CurrentCount raised
                    // is 2.
                    var totalCnt = cartItems.Select(x => x.SlotNumbers.Count()).Sum();

                    foreach (var cartItem in cartItems)
                    {
                        foreach(var selection in cartItem.SlotNumbers)
                        {
                            if (selection.Value > 0)
                            {
                                // A slot number with no planogram row gives null here. The status
                                // event and delay still happen, but there is no sale report or
                                // inventory check.
                                var slot = context.PlanogramSlots.Where(x => x.SlotNum == selection.Value).FirstOrDefault();
                                cnt++;

                                sessionService.ActivityDetected(this, "Vending - " + cartItem.Product.Name + selection.Value.ToString());
                                logger.Info("Vending - " + cartItem.Product.Name + selection.Value.ToString());

                                CheckoutVending?.Invoke(this, new CheckoutVendStatus { CurrentCartItem = cartItem, Selection = selection.Value, Transaction = Transaction, CurrentCount = cnt, TotalCount = totalCnt });
                                Task.Delay(1000).Wait();

                                var slotNum = slot?.SlotNum ?? 0;
                                if (slotNum != 0)
                                {
                                    var inventoryStatus = slot.CheckInventory(true);
                                    ucbMonitorService.Sell(slot.SlotNum, 0.0M);

                                    if (inventoryStatus.OutOfStock)
                                    {
                                        sessionService.ActivityAlert("OutOfStock",
                                            String.Format("Product {0} in slot {1} is Out Of Stock", inventoryStatus.POGSlotProduct?.Name, selection.Value));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An exception was encountered while attempting to vend products");
            }
        }

        /// <summary>
        /// Clears canCheckout first so scans arriving during the wait are ignored. The sale is
        /// built from the cart and typed as stored value when the transaction carries a
        /// stored-value card number, otherwise as credit; tiered pricing is then applied. The
        /// calling thread blocks for up to 10 seconds for a CheckoutSuccess subscriber. If none
        /// arrives, the timeout is only logged and the transaction is still submitted.
        /// </summary>
        public void Checkout()
        {
            listenerRegister.Reset();
            listenerTimeout = true;
            canCheckout = false;

            sessionService.ActivityDetected(this, "Checkout");

            // Assemble the transaction
            Transaction.Sale = new Sale { TransactionDate = DateTime.Now, SaleItems = shoppingCartService.ToSaleItems(),
                PaymentTypeId = String.IsNullOrEmpty(Transaction.GetStoredValueCardNumber()) ? PaymentTypes.CREDIT : PaymentTypes.STOREDVALUE
            };
            Transaction.ApplyTieredPricing(configurationService);

            // Attached before SubmitTransaction so that a status set during or right after
            // submission reaches the handler. Each of the four outcome paths detaches it again.
            Transaction.PropertyChanged += Transaction_PropertyChanged;

            // Returns as soon as a CheckoutSuccess handler is added, which also clears
            // listenerTimeout, or after 10000 ms.
            listenerRegister.WaitOne(10000);
            if (listenerTimeout)
            {
                logger.Error("Listener timed out, nothing was registered to consume result of transaction in alloted 10 seconds");
            }

            // Submit request
            creditHandler.SubmitTransaction(Transaction);
            
        }

        /// <summary>
        /// Handles a credit transaction that timed out while offline processing is disabled. It
        /// detaches the status handler first, so the RESPONSE_NEGATIVE set below is not processed
        /// as a normal failure. It then saves the failed transaction and submits a reversal that
        /// reuses its method, its sale and TransactionId2 as the id.
        /// </summary>
        public void SetTransactionTimedOut()
        {
            logger.Warn("CheckoutActivity SetTransactionTimedOut - CC transaction timed out, OfflineCC disabled");
            Transaction.PropertyChanged -= Transaction_PropertyChanged;

            Transaction.Status = CreditHandlerTransactionStatus.RESPONSE_NEGATIVE;
            Transaction.SaveToDb();

            var reversal = new TransactionDto
            {
                TransactionType = TransactionType.REVERSE,
                TransactionMethod = Transaction.TransactionMethod,
                TransactionId = Transaction.TransactionId2,
                Sale = Transaction.Sale,
            };
            creditHandler.SubmitTransaction(reversal);

            Completed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Treats the transaction as accepted offline. Unlike the approved path, it raises neither
        /// CheckoutSuccess nor Completed and sends no UDP sale message. The alert it raises carries
        /// the id, the method and the currency-formatted grand total.
        /// </summary>
        public void SetOffline()
        {
            logger.Info("CheckoutActivity - Transaction Offline - Offline Enabled - Success");
            // Set Offline
            Transaction.Offline = true;
            // A stored-value purchase is taken from the card's offline balance.
            if (Transaction.IsStoredValue())
                creditHandler.PurchaseOffline(Transaction);
            // Continue with vend if there is any
            if (shoppingCartService.HasVends())
            {
                Vend();
            }

            sessionService.Complete(sessionService.GetActivity<iShoppingActivity>(false), null);
            Transaction.PropertyChanged -= Transaction_PropertyChanged;
            sessionService.ActivityAlert("TransactionWentOffline",
                String.Format("TransactionID: {0} Method:{1} Amount:{2}", Transaction.Id,
                    Transaction.TransactionMethod.ToString(), Transaction.GetGrandTotal().ToString("c")));
        }

        /// <summary>
        /// Reacts only to Status changes. APPROVED or CONFIRM vends, notifies success subscribers,
        /// completes the shopping activity, detaches, broadcasts the sale and ends the activity.
        /// RESPONSE_NEGATIVE raises CheckoutFailed and ends the activity. Any other status leaves
        /// the handler attached to wait for the next change.
        /// </summary>
        private void Transaction_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var successStatuses = new List<CreditHandlerTransactionStatus> { CreditHandlerTransactionStatus.APPROVED, CreditHandlerTransactionStatus.CONFIRM };
            
            if (e.PropertyName == "Status")
            {
                if (successStatuses.Contains(Transaction.Status))
                {
                    logger.Info("CheckoutActivity Transaction Success - marking complete");
                    // Continue with vend if there is any
                    if (shoppingCartService.HasVends())
                    {
                        Vend();
                    }
                    // Pass transaction with Success
                    checkoutSuccess?.Invoke(this, Transaction);

                    sessionService.Complete(sessionService.GetActivity<iShoppingActivity>(false), null);
                    Transaction.PropertyChanged -= Transaction_PropertyChanged;

                    SendSaleMessage(Transaction.Sale);
                    Completed?.Invoke(this, EventArgs.Empty);
                }
                else if (Transaction.Status == CreditHandlerTransactionStatus.RESPONSE_NEGATIVE)
                {
                    logger.Info("CheckoutActivity - transaction Failure, going back to shopping");
                    CheckoutFailed?.Invoke(this, Transaction);
                    Transaction.PropertyChanged -= Transaction_PropertyChanged;

                    Completed?.Invoke(this, EventArgs.Empty);
                }
            }
            
        }

        /// <summary>
        /// Broadcasts a one-entry sale summary over UDP. It holds one ProductData per sale item,
        /// with quantity, name and price formatted as currency in the current culture, is stamped
        /// with the current time and is never marked canceled.
        /// </summary>
        private void SendSaleMessage(Sale sale)
        {
            SaleData saleData = new SaleData()
            {
                Canceled = false,
                Processed = DateTime.Now,
                Products = new List<ProductData>()
            };

            foreach (SaleItem item in sale.SaleItems)
            {
                saleData.Products.Add(new ProductData()
                {
                    Count = item.Quantity,
                    Name = item.ProductName,
                    Price = item.Price.ToString("c")
                });
            }
            udpMessageService.SendMessage(new List<SaleData> { saleData });
        }
    }

    /// <summary>
    /// Progress payload for CheckoutVending: the cart item and slot being vended, the transaction,
    /// and a 1-based position out of TotalCount slot entries.
    /// </summary>
    public class CheckoutVendStatus
    {
        public ShoppingCartItem CurrentCartItem { get; set; }
        public int Selection { get; set; }
        public TransactionDto Transaction { get; set; }

        public int CurrentCount { get; set; }
        public int TotalCount { get; set; }
    }
}
