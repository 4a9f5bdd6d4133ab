/*
 * Counts the cash inserted for a stored-value reload and turns it into one transaction. Focus
 * attaches to the bill validator and Reload starts a fresh total with acceptance on. EndReload
 * builds and submits the transaction, then watches its Status until it settles on SUCCESS or
 * FAILURE. SetInfoTransaction must come before EndReload, since the card's details are read from
 * it; SetOffline stops watching the submitted transaction and hands it to the offline reload.
 */
using System;
using CreditHandler;
using DeviceService.Devices;
using NLog;
using SessionService;

namespace Discover.Ui.Activities
{
    /// <summary>
    /// Cash top-up of the card looked up earlier: Reload opens the bill validator, each bill adds
    /// to the total, EndReload closes it and submits one cash RELOAD for the total.
    /// </summary>
    public class StoredValueCashReloadActivity : iStoredValueCashReloadActivity
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private iSessionService sessionService;
        private DeviceService.iDeviceService deviceService;
        private iCreditHandlerService creditHandler;
        private iBillValidator billValidator;
        private TransactionDto infoTransaction;
        private TransactionDto transaction;
        /// <summary>
        /// The sum of bill denominations since the last Reload; Reload and Complete both set it
        /// back to zero.
        /// </summary>
        private decimal totalReloadAmount;

        public event EventHandler Completed;
        public event EventHandler<TransactionDto> BillInserted;
        public event EventHandler<TransactionDto> CashReloadSuccess;
        public event EventHandler<TransactionDto> CashReloadFailure;
        public bool IsCompleted { get; set; }
        public bool IsFocused { get; private set; }
        public bool HasTimer { get { return true; } }

        public StoredValueCashReloadActivity(iSessionService sessionService, DeviceService.iDeviceService deviceService, iCreditHandlerService creditHandler)
        {
            this.sessionService = sessionService;
            this.deviceService = deviceService;
            this.creditHandler = creditHandler;
            IsCompleted = true;
        }

        public void Focus()
        {
            logger.Info("StoredValueCashReloadActivity Focus - Attaching bill validator");
            IsFocused = true;
            // Focus only listens; the validator takes no bills until Reload enables acceptance.
            billValidator = deviceService.GetDevice<iBillValidator>();
            billValidator.BillInserted += BillValidator_BillInserted;
        }

        public void Unfocus()
        {
            // This guard makes an Unfocus without a Focus, or a second Unfocus, do nothing, so the
            // validator is never touched before it has been fetched.
            if (!IsFocused) return;
            logger.Info("StoredValueCashReloadActivity Unfocus - Detaching bill validator");
            IsFocused = false;
            // Acceptance is turned off before detaching, so no bill is taken once nothing is
            // counting it.
            billValidator.DisableAcceptance();
            billValidator.BillInserted -= BillValidator_BillInserted;
        }

        public void SetInfoTransaction(TransactionDto infoTransaction)
        {
            this.infoTransaction = infoTransaction;
        }

        public void Reload()
        {
            sessionService.ActivityDetected(this, "StoredValueCashReloadActivity - Reload");
            // Each Reload starts again from zero: bills of 5 and 20 give 25, and a later Reload
            // resets that to 0.
            totalReloadAmount = 0M;
            billValidator.EnableAcceptance();
        }

        public decimal GetTotalReloadAmount()
        {
            return totalReloadAmount;
        }

        private void BillValidator_BillInserted(object sender, BillValidatorEventArgs e)
        {
            totalReloadAmount += e.Denomination;
            sessionService.ActivityDetected(this, "StoredValueCashReloadActivity - BillInserted " + e.Denomination);
            // The event carries the looked-up card transaction rather than the amount; listeners
            // read the running total through GetTotalReloadAmount.
            BillInserted?.Invoke(this, infoTransaction);
        }

        /// <summary>
        /// With no bill taken nothing is submitted.
        /// </summary>
        public void EndReload()
        {
            // Acceptance is turned off even when no bill was taken.
            billValidator.DisableAcceptance();
            // With a total of 0 nothing is submitted and neither the success nor the failure event
            // is raised.
            if (totalReloadAmount <= 0)
            {
                return;
            }
            transaction = new TransactionDto { TransactionType = TransactionType.RELOAD, ReloadAmount = totalReloadAmount, StoredValueInfo = infoTransaction.StoredValueInfo };
            transaction.CopyStoredValue(infoTransaction);
            transaction.TransactionMethod = TransactionMethod.CASH;
            // The handler is attached before submitting, so a status change raised during
            // SubmitTransaction is still seen.
            transaction.PropertyChanged += Transaction_PropertyChanged;
            creditHandler.SubmitTransaction(transaction);
        }

        /// <summary>
        /// The reload stays queued offline and the local balance takes the amount at once.
        /// </summary>
        public void SetOffline()
        {
            // This acts on the transaction last built by EndReload, so it only means something
            // after EndReload has submitted one.
            transaction.Offline = true;
            // Once detached, later status changes raise neither the success nor the failure event.
            transaction.PropertyChanged -= Transaction_PropertyChanged;
            sessionService.ActivityAlert("TransactionWentOffline", string.Format("TransactionID: {0} Method:{1} Amount:{2}",
                transaction.Id, transaction.TransactionMethod, transaction.ReloadAmount.ToString("c")));
            creditHandler.ReloadOffline(transaction);
            transaction.SaveToDb();
        }

        private void Transaction_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var reload = (TransactionDto)sender;
            // Changes to other properties, and statuses other than SUCCESS or FAILURE, leave the
            // handler attached.
            if (e.PropertyName != "Status" || (reload.Status != CreditHandlerTransactionStatus.SUCCESS && reload.Status != CreditHandlerTransactionStatus.FAILURE))
            {
                return;
            }
            // The handler is detached before raising, so each transaction raises at most one
            // success or failure event.
            reload.PropertyChanged -= Transaction_PropertyChanged;
            if (reload.Status == CreditHandlerTransactionStatus.SUCCESS)
            {
                CashReloadSuccess?.Invoke(this, reload);
            }
            else
            {
                CashReloadFailure?.Invoke(this, reload);
            }
        }

        public void Complete()
        {
            IsCompleted = true;
            // After Complete, GetTotalReloadAmount returns 0 until new bills come in.
            totalReloadAmount = 0M;
        }
    }
}
