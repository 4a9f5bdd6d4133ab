/*
 * Attaches one swipe handler to the card reader while the activity has focus, and also to the
 * credit client's swipe event when that client supports it. Each swipe builds a fresh RELOAD
 * transaction from the stored-value details and the amount set beforehand. Reload attaches a
 * status listener and hands that transaction to the credit handler; the listener turns the first
 * SUCCESS or FAILURE status into the matching outcome event. SetOffline and SetTransactionTimedOut
 * detach the listener first and settle the transaction themselves. SetInfoTransaction must come
 * before any swipe, and a swipe before Reload.
 */
using System;
using CreditHandler;
using DeviceService.Devices;
using NLog;
using SessionService;

namespace Discover.Ui.Activities
{
    /// <summary>
    /// Card top-up of the card looked up earlier: a swipe while focused makes the RELOAD paid by
    /// that card for the amount set, and Reload submits it.
    /// </summary>
    public class StoredValueCreditReloadActivity : iStoredValueCreditReloadActivity
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private iSessionService sessionService;
        private DeviceService.iDeviceService deviceService;
        private iCreditHandlerService creditHandler;
        /// <summary>
        /// Kept from Focus so that Unfocus detaches from the same reader instance it attached to.
        /// </summary>
        private iCardReader cardReader;
        /// <summary>
        /// Supplies the stored-value card details for every transaction built on a swipe.
        /// </summary>
        private TransactionDto infoTransaction;
        /// <summary>
        /// Read only when a swipe builds the transaction, so changing it afterwards leaves the
        /// current Transaction's amount as it was.
        /// </summary>
        private decimal reloadAmount;

        public event EventHandler Completed;
        public event EventHandler<TransactionDto> CreditReloadSuccess;
        public event EventHandler<TransactionDto> CreditReloadFailure;
        public event EventHandler ValidMsrSwipe;
        public event EventHandler<CardReadErrorTypes> CardReadError;
        /// <summary>
        /// Replaced on every swipe, so after two swipes only the second card pays; Reload and the
        /// settle methods act on whichever transaction is current.
        /// </summary>
        public TransactionDto Transaction { get; private set; }
        public bool IsCompleted { get; set; }
        public bool IsFocused { get; private set; }
        public bool HasTimer { get { return true; } }

        public StoredValueCreditReloadActivity(iSessionService sessionService, DeviceService.iDeviceService deviceService, iCreditHandlerService creditHandler)
        {
            this.sessionService = sessionService;
            this.deviceService = deviceService;
            this.creditHandler = creditHandler;
            // Starts marked completed, and nothing in this class sets it back to false.
            IsCompleted = true;
        }

        public void Focus()
        {
            logger.Info("StoredValueCreditReloadActivity Focus - Attaching MSR");
            IsFocused = true;
            cardReader = deviceService.GetDevice<iCardReader>();
            cardReader.CardRead += CardReader_CardRead;
            cardReader.CardReadError += CardReader_CardReadError;
            // Both sources feed the same handler, so a swipe from either one builds the
            // transaction the same way.
            if (creditHandler.Client is iCreditHandlerSwipe)
            {
                (creditHandler.Client as iCreditHandlerSwipe).CardSwiped += CardReader_CardRead;
            }
        }

        public void Unfocus()
        {
            // Returns at once when not focused, so calling Unfocus before any Focus, or twice in a
            // row, touches no device.
            if (!IsFocused) return;
            logger.Info("StoredValueCreditReloadActivity Unfocus - Detaching MSR");
            IsFocused = false;
            cardReader.CardRead -= CardReader_CardRead;
            cardReader.CardReadError -= CardReader_CardReadError;
            if (creditHandler.Client is iCreditHandlerSwipe)
            {
                (creditHandler.Client as iCreditHandlerSwipe).CardSwiped -= CardReader_CardRead;
            }
        }

        public void SetInfoTransaction(TransactionDto transaction)
        {
            infoTransaction = transaction;
        }

        public void SetReloadAmount(decimal reloadAmount)
        {
            this.reloadAmount = reloadAmount;
        }

        private void CardReader_CardRead(object sender, CardData cardData)
        {
            sessionService.ActivityDetected(this, "StoredValueCreditReloadActivity - CardRead");
            creditHandler.GetCardDataType(cardData);
            // The amount is taken now: with the amount set to 20, then a swipe, then the amount
            // set to 50, the reload still carries 20 until the next swipe.
            Transaction = new TransactionDto { TransactionType = TransactionType.RELOAD, ReloadAmount = reloadAmount, StoredValueInfo = infoTransaction.StoredValueInfo };
            // The stored-value card comes first; the paying card is added after it.
            Transaction.CopyStoredValue(infoTransaction);
            Transaction.CardSwipes.Add(cardData);
            // Raised only after Transaction is built, so listeners can read it.
            ValidMsrSwipe?.Invoke(this, EventArgs.Empty);
        }

        private void CardReader_CardReadError(object sender, CardReadErrorTypes e)
        {
            sessionService.ActivityDetected(this, "StoredValueCreditReloadActivity - CardReadError");
            CardReadError?.Invoke(this, e);
        }

        public void Reload()
        {
            sessionService.ActivityDetected(this, "StoredValueCreditReloadActivity - Reload");
            // The listener is attached before submitting, so a status set while SubmitTransaction
            // runs still reaches it.
            Transaction.PropertyChanged += Transaction_PropertyChanged;
            creditHandler.SubmitTransaction(Transaction);
        }

        /// <summary>
        /// Taken as approved: the reload stays queued offline and the local balance takes the
        /// amount at once.
        /// </summary>
        public void SetOffline()
        {
            Transaction.Offline = true;
            // Detached first, so status changes made during offline handling raise no success or
            // failure event.
            Transaction.PropertyChanged -= Transaction_PropertyChanged;
            sessionService.ActivityAlert("TransactionWentOffline", string.Format("TransactionID: {0} Method:{1} Amount:{2}",
                Transaction.Id, Transaction.TransactionMethod, Transaction.ReloadAmount.ToString("c")));
            creditHandler.ReloadOffline(Transaction);
            Transaction.SaveToDb();
        }

        /// <summary>
        /// Fails the reload and reverses whatever the card was charged, as checkout does.
        /// </summary>
        public void SetTransactionTimedOut()
        {
            logger.Warn("StoredValueCreditReloadActivity SetTransactionTimedOut - reload timed out, OfflineCC disabled");
            // Detaching before setting FAILURE keeps this status change from raising
            // CreditReloadFailure.
            Transaction.PropertyChanged -= Transaction_PropertyChanged;
            Transaction.Status = CreditHandlerTransactionStatus.FAILURE;
            Transaction.SaveToDb();
            // The reversal is a new transaction with no listener attached, so its outcome raises
            // no event here; it carries the reload's TransactionId2 as its TransactionId.
            creditHandler.SubmitTransaction(new TransactionDto
            {
                TransactionType = TransactionType.REVERSAL,
                TransactionMethod = Transaction.TransactionMethod,
                TransactionId = Transaction.TransactionId2,
                Sale = Transaction.Sale,
            });
        }

        private void Transaction_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var reload = (TransactionDto)sender;
            // Ignores other properties and any status other than SUCCESS or FAILURE, so
            // intermediate statuses leave the listener attached.
            if (e.PropertyName != "Status" || (reload.Status != CreditHandlerTransactionStatus.SUCCESS && reload.Status != CreditHandlerTransactionStatus.FAILURE))
            {
                return;
            }
            // Detached before raising, so each transaction raises at most one outcome event, even
            // if its status changes again.
            reload.PropertyChanged -= Transaction_PropertyChanged;
            if (reload.Status == CreditHandlerTransactionStatus.SUCCESS)
            {
                CreditReloadSuccess?.Invoke(this, reload);
            }
            else
            {
                CreditReloadFailure?.Invoke(this, reload);
            }
        }

        public void Complete()
        {
            IsCompleted = true;
        }
    }
}
