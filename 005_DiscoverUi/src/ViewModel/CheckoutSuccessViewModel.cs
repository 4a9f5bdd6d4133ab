/*
 * Holds the finished transaction and, on each view load, builds the thank-you line and receipt
 * prompt texts and starts listening for the dialog timeout. Setting the transaction also forwards
 * it to ReceiptDisplayViewModel, so the receipt screen always shows the same one. Yes opens the
 * receipt display with its own fifteen-second timeout. No, or any dialog timeout while the view is
 * loaded, sends the close message.
 */
using ConfigurationService;
using CreditHandler;
using Discover.Ui.Model;
using Discover.Ui.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using SessionService;
using System.Windows;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// Checkout success dialog: the thank-you (with the new balance for stored value) and the
    /// receipt choices. CheckoutSuccessControl asks whether to show the receipt;
    /// CheckoutSuccessReceiptControl shows it at once through ReceiptDisplayViewModel, which
    /// setting Transaction fills (online and offline alike). The dialog closes on its timeout.
    /// </summary>
    public class CheckoutSuccessViewModel : ViewModelBase
    {
        private iSessionService sessionService;
        private iCreditHandlerService creditHandlerService;
        private iLanguageService languageService;
        private iConfigurationService configurationService;
        private TransactionDto transaction;
        private string checkoutSuccessMessage;
        private string receiptQuestionText;
        private string yesText;
        private string noText;

        public ICommand YesCommand { get; private set; }
        public ICommand NoCommand { get; private set; }
        public ICommand ViewLoadedCommand { get; private set; }
        public ICommand ViewUnloadedCommand { get; private set; }

        /// <summary>
        /// Every set, null included, is forwarded to ReceiptDisplayViewModel, so the receipt view
        /// always follows this transaction.
        /// </summary>
        public TransactionDto Transaction
        {
            get { return transaction; }
            set { transaction = value; RaisePropertyChanged(nameof(Transaction)); SimpleIoc.Default.GetInstance<ReceiptDisplayViewModel>().SetTransaction(value); }
        }

        public string CheckoutSuccessMessage
        {
            get { return checkoutSuccessMessage; }
            set { checkoutSuccessMessage = value; RaisePropertyChanged(nameof(CheckoutSuccessMessage)); }
        }

        public string ReceiptQuestionText
        {
            get { return receiptQuestionText; }
            set { receiptQuestionText = value; RaisePropertyChanged(nameof(ReceiptQuestionText)); }
        }

        public string YesText
        {
            get { return yesText; }
            set { yesText = value; RaisePropertyChanged(nameof(YesText)); }
        }

        public string NoText
        {
            get { return noText; }
            set { noText = value; RaisePropertyChanged(nameof(NoText)); }
        }

        public CheckoutSuccessViewModel(iSessionService sessionService, iCreditHandlerService creditHandlerService, iLanguageService languageService, iConfigurationService configurationService)
        {
            this.sessionService = sessionService;
            this.creditHandlerService = creditHandlerService;
            this.languageService = languageService;
            this.configurationService = configurationService;
            YesCommand = new RelayCommand(Yes);
            NoCommand = new RelayCommand(No);
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
            ViewUnloadedCommand = new RelayCommand(ViewUnloaded);
        }

        /// <summary>
        /// Same as setting Transaction directly; both routes also update the receipt display.
        /// </summary>
        public void SetTransaction(TransactionDto transaction)
        {
            Transaction = transaction;
        }

        /// <summary>
        /// Stored-value sales show the balance in the current culture's currency format, for
        /// example 12.5 as "$12.50" under en-US; a null transaction or any other payment gets the
        /// plain thank-you.
        /// </summary>
        private void ViewLoaded()
        {
            // The offline path sets Transaction without SetTransaction; the message is built here
            // for both.
            CheckoutSuccessMessage = Transaction != null && Transaction.IsStoredValue()
                ? string.Format(languageService.GetValueToUpper("CHECKOUT_SUCCESS_BALANCE_MESSAGE") ?? "THANK YOU!  YOUR NEW BALANCE IS {0}.", Transaction.StoredValueInfo.Balance.ToString("c"))
                : languageService.GetValueToUpper("CHECKOUT_SUCCESS_CREDIT_MESSAGE") ?? "THANK YOU!";
            ReceiptQuestionText = languageService.GetValueToUpper("RECEIPT_QUESTION");
            YesText = languageService.GetValueToUpper("YES");
            NoText = languageService.GetValueToUpper("NO");
            // Any DialogTimeoutMessage broadcast while this view is loaded closes the dialog,
            // whatever its Name; unloading stops that.
            MessengerInstance.Register<NotificationMessage<DialogTimeoutMessage>>(this, DialogTimedOut, false);
        }

        private void ViewUnloaded()
        {
            MessengerInstance.Unregister<NotificationMessage<DialogTimeoutMessage>>(this, DialogTimedOut);
        }

        private void Yes()
        {
            // The receipt display gets its own named timeout of 15000 ms, fifteen seconds.
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage
            {
                UserControlType = typeof(ReceiptDisplayControl),
                DialogTimeout = new DialogTimeoutMessage { Name = "ReceiptDisplay", Timeout = 15000 }
            }, "ReceiptDisplay"));
        }

        private void No()
        {
            // This is an empty DialogWindowMessage: the notification text alone asks for the
            // success dialog to close.
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage(), "CloseCheckoutSuccessDialogue"));
        }

        private void DialogTimedOut(NotificationMessage<DialogTimeoutMessage> msg)
        {
            // Timeout messages may come from another thread, so No runs on the UI thread; a
            // timeout therefore ends the dialog exactly as No would.
            Application.Current.Dispatcher.Invoke(No);
        }
    }
}
