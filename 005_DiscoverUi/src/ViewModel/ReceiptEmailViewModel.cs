/*
 * Backs the receipt e-mail dialog for one transaction. Callers set Transaction, and Submit passes
 * the bound address to SubmitEmail. SubmitEmail builds a subject from the configured kiosk name, a
 * localized label and the transaction id, then calls MessageExtension.CreateNew. When that returns
 * true, it clears the address and opens the sent notice; when false, it passes the transaction and
 * address to the validation-failed view model and opens its notice. Cancel clears the address and
 * sends the "CancelEmailReceipt" token.
 */
using ConfigurationService;
using CreditHandler;
using DatabaseService;
using Discover.Ui.Model;
using Discover.Ui.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using MiddlewareService;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// E-mail receipt entry. Callers set Transaction first; SubmitEmail queues a RECEIPTEMAIL
    /// message with the sale for the middleware to send, then shows the sent or the invalid-address
    /// notice.
    /// </summary>
    public class ReceiptEmailViewModel : ViewModelBase
    {
        private iMiddlewareService middlewareService;
        private iLanguageService languageService;
        private iConfigurationService configurationService;
        /// <summary>
        /// Supplies the subject's id and the sale passed to CreateNew; both become null when it is
        /// unset.
        /// </summary>
        private TransactionDto transaction;
        private string customerEmail;
        private string enterEmailText;
        private string sendText;
        private string cancelText;

        public ICommand SubmitCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public ICommand ViewLoadedCommand { get; private set; }

        public TransactionDto Transaction
        {
            get { return transaction; }
            set { transaction = value; RaisePropertyChanged(nameof(Transaction)); }
        }

        public string CustomerEmail
        {
            get { return customerEmail; }
            set { customerEmail = value; RaisePropertyChanged(nameof(CustomerEmail)); }
        }

        public string EnterEmailText
        {
            get { return enterEmailText; }
            set { enterEmailText = value; RaisePropertyChanged(nameof(EnterEmailText)); }
        }

        public string SendText
        {
            get { return sendText; }
            set { sendText = value; RaisePropertyChanged(nameof(SendText)); }
        }

        public string CancelText
        {
            get { return cancelText; }
            set { cancelText = value; RaisePropertyChanged(nameof(CancelText)); }
        }

        public ReceiptEmailViewModel(iMiddlewareService middlewareService, iLanguageService languageService, iConfigurationService configurationService)
        {
            this.middlewareService = middlewareService;
            this.languageService = languageService;
            this.configurationService = configurationService;
            // The lambda reads CustomerEmail when the command runs, not when it is created, so it
            // always sends the current bound text.
            SubmitCommand = new RelayCommand(() => SubmitEmail(CustomerEmail));
            CancelCommand = new RelayCommand(Cancel);
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
        }

        private void ViewLoaded()
        {
            EnterEmailText = languageService.GetValueToUpper("ENTER_EMAIL");
            SendText = languageService.GetValueToUpper("SEND");
            CancelText = languageService.GetValueToUpper("CANCEL");
        }

        /// <summary>
        /// MessageExtension.CreateNew checks the address; an invalid one gives the validation
        /// notice, which returns here with the same transaction.
        /// </summary>
        public void SubmitEmail(string email)
        {
            // Joins kiosk name, label and id with spaces: a kiosk named KIOSK1 and transaction
            // 1234 give "KIOSK1 RECEIPT 1234". A null Transaction leaves the id blank.
            var subject = string.Format("{0} {1} {2}", configurationService.GetValue(SettingNames.NAME), languageService.GetValueToUpper("RECEIPT") ?? "RECEIPT", Transaction?.TransactionId);
            // The return value picks the branch: true opens the sent notice, false opens the
            // validation notice. The two "" arguments are passed as they stand.
            if (MessageExtension.CreateNew(MessageTypes.RECEIPTEMAIL, email, subject, "", Transaction?.Sale, ""))
            {
                // Cleared only on success, so a failed address stays available for the validation
                // notice's return.
                CustomerEmail = string.Empty;
                // Resets ReturnType on the container's shared instance, so a value left by another
                // caller does not carry over.
                SimpleIoc.Default.GetInstance<ReceiptEmailSentSuccessfullyViewModel>().ReturnType = null;
                // Sent with a DialogTimeoutMessage (Timeout 3000); the validation notice below
                // uses the same value.
                MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage
                {
                    UserControlType = typeof(ReceiptEmailSentSuccessfullyControl),
                    DialogTimeout = new DialogTimeoutMessage { Name = "EmailSent", Timeout = 3000 }
                }, "EmailSent"));
            }
            else
            {
                // The shared instance gets the transaction and the address, which it needs to
                // return to this dialog. DeviceTests is set to null so a value left by another use
                // does not apply to this one.
                var failed = SimpleIoc.Default.GetInstance<ReceiptEmailValidationFailedViewModel>();
                failed.DeviceTests = null;
                failed.Transaction = Transaction;
                failed.Email = email;
                MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage
                {
                    UserControlType = typeof(ReceiptEmailValidationFailedControl),
                    DialogTimeout = new DialogTimeoutMessage { Name = "EmailValidationFailed", Timeout = 3000 }
                }, "EmailValidationFailed"));
            }
        }

        private void Cancel()
        {
            // Clears the typed address so the next opening starts blank.
            CustomerEmail = string.Empty;
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage(), "CancelEmailReceipt"));
        }
    }
}
