/*
 * Collects a phone number for a text receipt and hands it, with the sale, to
 * MessageExtension.CreateNew. The result decides what happens next: an SMSSent message on success,
 * or the validation-failed dialog on failure. Transaction is shared state.
 * ReceiptSMSValidationFailedViewModel writes it back into this container instance on timeout, so
 * the entry reopens for the same sale. PhoneNumber is bound to the entry. It is cleared after a
 * send or a cancel, but kept on failure so that the notice can show it.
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
using SessionService;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// Text-message receipt entry. Callers set Transaction first; SubmitSMS queues a RECEIPTSMS
    /// message with the sale for the middleware to send.
    /// </summary>
    public class ReceiptSMSViewModel : ViewModelBase
    {
        private iMiddlewareService middlewareService;
        private iSessionService sessionService;
        private iLanguageService languageService;
        private iConfigurationService configurationService;
        /// <summary>
        /// Only the TransactionId and Sale of this value are used. Both are read null-safely, so an
        /// unset transaction still lets SubmitSMS run.
        /// </summary>
        private TransactionDto transaction;
        /// <summary>
        /// Bound to the entry field and passed unchanged to MessageExtension.CreateNew, which
        /// decides whether it is valid.
        /// </summary>
        private string phoneNumber;
        private string enterPhoneText;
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

        public string PhoneNumber
        {
            get { return phoneNumber; }
            set { phoneNumber = value; RaisePropertyChanged(nameof(PhoneNumber)); }
        }

        public string EnterPhoneText
        {
            get { return enterPhoneText; }
            set { enterPhoneText = value; RaisePropertyChanged(nameof(EnterPhoneText)); }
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

        public ReceiptSMSViewModel(iMiddlewareService middlewareService, iSessionService sessionService, iLanguageService languageService, iConfigurationService configurationService)
        {
            this.middlewareService = middlewareService;
            this.sessionService = sessionService;
            this.languageService = languageService;
            this.configurationService = configurationService;
            SubmitCommand = new RelayCommand(SubmitSMS);
            CancelCommand = new RelayCommand(Cancel);
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
        }

        /// <summary>
        /// Labels are fetched again on each load, not in the constructor, so each time the view
        /// appears it shows the language service's current values.
        /// </summary>
        private void ViewLoaded()
        {
            EnterPhoneText = languageService.GetValueToUpper("ENTER_PHONE_NUMBER");
            SendText = languageService.GetValueToUpper("SEND");
            CancelText = languageService.GetValueToUpper("CANCEL");
        }

        /// <summary>
        /// MessageExtension.CreateNew checks the number; an invalid one gives the validation
        /// notice. Either way the entry is kicked as session activity.
        /// </summary>
        public void SubmitSMS()
        {
            sessionService.ActivityDetected(this, "ReceiptSMS - Submit");
            // With NAME "Shop", a RECEIPT lookup of "RECEIPT" and TransactionId 42, the subject is
            // "Shop RECEIPT 42". With no transaction, the null id formats as empty and leaves a
            // trailing space.
            var subject = string.Format("{0} {1} {2}", configurationService.GetValue(SettingNames.NAME), languageService.GetValueToUpper("RECEIPT") ?? "RECEIPT", Transaction?.TransactionId);
            // Transaction?.Sale sends null when no transaction is set. The boolean result picks
            // between the sent path and the failed path.
            if (MessageExtension.CreateNew(MessageTypes.RECEIPTSMS, PhoneNumber, subject, "", Transaction?.Sale, ""))
            {
                // The number is cleared only on success, so the next open starts blank.
                PhoneNumber = string.Empty;
                // The message carries no control type; the SMSSent token alone tells the receiver
                // what happened.
                MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage(), "SMSSent"));
            }
            else
            {
                // The container's default instance is filled before the message is sent, so its
                // ViewLoaded finds the number and the transaction already in place.
                var failed = SimpleIoc.Default.GetInstance<ReceiptSMSValidationFailedViewModel>();
                failed.Transaction = Transaction;
                failed.PhoneNumber = PhoneNumber;
                // The named timeout is what later reaches the failed view's handler, which sends
                // the user back here with the same transaction.
                MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage
                {
                    UserControlType = typeof(ReceiptSMSValidationFailedControl),
                    DialogTimeout = new DialogTimeoutMessage { Name = "SMSValidationFailed", Timeout = 3000 }
                }, "SMSValidationFailed"));
            }
        }

        /// <summary>
        /// Cancel clears only the number and keeps Transaction. Any later reopen that does not set
        /// Transaction again still shows the same sale.
        /// </summary>
        private void Cancel()
        {
            PhoneNumber = string.Empty;
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage(), "CancelSMSReceipt"));
        }
    }
}
