/*
 * Drives the screen shown after a successful credit reload: it shows the new stored value balance
 * and offers a printed, emailed or texted receipt. The Transaction property must be set before the
 * view loads, since Loaded reads its StoredValueInfo balance and the receipt actions pass the same
 * object on to the receipt view models. Loaded fills the labels and registers for dialog timeout
 * messages, while Unloaded resets the balance text and unregisters. Choosing No, or a timeout,
 * leaves through the stored value activity held by the session service.
 */
using CreditHandler;
using Discover.Ui.Activities;
using Discover.Ui.Model;
using Discover.Ui.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using SessionService;
using System;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
    public class AddCreditSuccessViewModel : ViewModelBase
    {
        public ICommand ViewLoadedCommand { get; private set; }
        public ICommand ViewUnloadedCommand { get; private set; }
        public ICommand YesCommand { get; private set; }
        public ICommand NoCommand { get; private set; }
        public ICommand EmailCommand { get; private set; }
        public ICommand SMSCommand { get; private set; }
        public string AddCreditReceiptText
        {
            get { return this.addCreditReceiptText; }
            set
            {
                this.addCreditReceiptText = value;
                this.RaisePropertyChanged(nameof(this.AddCreditReceiptText));
            }
        }
        public string YesText
        {
            get { return this._yesText; }
            set
            {
                _yesText = value;
                RaisePropertyChanged(nameof(this.YesText));
            }
        }
        public string NoText
        {
            get { return this._noText; }
            set
            {
                _noText = value;
                RaisePropertyChanged(nameof(this.NoText));
            }
        }
        public string EmailText
        {
            get { return this._emailText; }
            set
            {
                _emailText = value;
                RaisePropertyChanged(nameof(this.EmailText));
            }
        }
        public string SendSMSText
        {
            get { return this._sendSMSText; }
            set
            {
                _sendSMSText = value;
                RaisePropertyChanged(nameof(this.SendSMSText));
            }
        }

        /// <summary>
        /// Read by Loaded for the balance and handed to the receipt view models; it must be set
        /// before the view loads.
        /// </summary>
        public TransactionDto Transaction { get; set; }

        private SessionService.iSessionService sessionService;
        private LanguageService.iLanguageService languageService;
        private string addCreditReceiptText;
        private string _yesText;
        private string _noText;
        private string _emailText;
        private string _sendSMSText;
        public AddCreditSuccessViewModel(
            iSessionService sessionService,
            iLanguageService languageService
        ){
            this.sessionService = sessionService;
            this.languageService = languageService;
            this.YesCommand = new RelayCommand(Yes);
            this.NoCommand = new RelayCommand(No);
            this.EmailCommand = new RelayCommand(Email);
            this.SMSCommand = new RelayCommand(SMS);
            this.ViewLoadedCommand = new RelayCommand(this.Loaded);
            this.ViewUnloadedCommand = new RelayCommand(this.Unloaded);
        }

        private void Loaded()
        {
            // Each label falls back to its English literal when the language service returns null
            // for the key.
            YesText = languageService.GetValueToUpper("YES")?? "YES";
            NoText = languageService.GetValueToUpper("NO") ?? "NO";
            EmailText = languageService.GetValueToUpper("EMAIL") ?? "EMAIL";
            SendSMSText = languageService.GetValueToUpper("SEND_TEXT_MESSAGE") ?? "SEND TEXT";
            // The balance is formatted as currency first, so 12.5 becomes "$12.50" under an en-US
            // culture; the fallback's "{0:StoredValueBalance}" custom format is ignored for a
            // string argument, so that text is inserted unchanged.
            this.AddCreditReceiptText = String.Format(
                languageService.GetValueToUpper("ADD_CASH_RECEIPT") ?? "THANK YOU.  YOUR NEW BALANCE IS {0:StoredValueBalance}. WOULD YOU LIKE A RECEIPT?",
                this.Transaction.StoredValueInfo.Balance.ToString("c")
            );
            // Registers without a token, so any NotificationMessage<DialogTimeoutMessage> sent
            // while this view is loaded calls DialogTimedOut.
            MessengerInstance.Register<NotificationMessage<DialogTimeoutMessage>>(this, this.DialogTimedOut);
        }

        private void Unloaded()
        {
            // Rewrites the text with a zero balance, so the label no longer holds this
            // transaction's balance after the view leaves.
            this.AddCreditReceiptText = String.Format( 
                this.languageService.GetValueToUpper("ADD_CASH_RECEIPT") ?? "THANK YOU.  YOUR NEW BALANCE IS {0:StoredValueBalance}. WOULD YOU LIKE A RECEIPT?",
                 Decimal.Zero.ToString("c")
            );
            // Uses the same recipient and handler as the Register call in Loaded, so exactly that
            // registration is removed.
            MessengerInstance.Unregister<NotificationMessage<DialogTimeoutMessage>>(this, this.DialogTimedOut);
        }

        private void Yes()
        {
            // The receipt view model comes from the shared SimpleIoc default instance, so it gets
            // the transaction before the dialog that shows it opens.
            SimpleIoc.Default.GetInstance<ReceiptDisplayViewModel>().SetTransaction(this.Transaction);
            // Shows the receipt in a dialog with a 15000 ms timeout named "ReceiptDisplay".
            MessengerInstance.Send(
                new NotificationMessage<DialogWindowMessage>(
                    new DialogWindowMessage
                    {
                        UserControlType = typeof(ReceiptDisplayControl),
                        DialogTimeout = new DialogTimeoutMessage
                        {
                            Name = "ReceiptDisplay",
                            Timeout = 15000
                        }
                    }, "ReceiptDisplay")
            );
        }

        private void No()
        {
            // Asks the stored value activity for its info with goHome set; unlike DialogTimedOut,
            // this path does not call Complete on the activity here.
            this.sessionService.GetActivity<iStoredValueActivity>().GetInfo(goHome: true);
        }

        private void DialogTimedOut(NotificationMessage<DialogTimeoutMessage> obj)
        {
            // Closes the dialog with an empty message under the "ExitCreditReloadReceipt" token,
            // then completes the stored value activity taken from the session.
            MessengerInstance.Send(
                new NotificationMessage<DialogWindowMessage>(
                    new DialogWindowMessage(), "ExitCreditReloadReceipt"
                )
            );
            this.sessionService.Complete(this.sessionService.GetActivity<iStoredValueActivity>());
        }

        private void Email()
        {
            // Hands the transaction to the shared email view model before opening its dialog; no
            // timeout is set on this dialog message.
            SimpleIoc.Default.GetInstance<ReceiptEmailViewModel>().Transaction = Transaction;

            MessengerInstance.Send(
                new NotificationMessage<DialogWindowMessage>(
                    new DialogWindowMessage
                    {
                        UserControlType = typeof(ReceiptEmailControl),
                    }, "EmailReceipt")
                );
        }
        private void SMS()
        {
            // Follows the same pattern as Email, using the SMS receipt view model and control.
            SimpleIoc.Default.GetInstance<ReceiptSMSViewModel>().Transaction = Transaction;

            MessengerInstance.Send(
                new NotificationMessage<DialogWindowMessage>(
                    new DialogWindowMessage
                    {
                        UserControlType = typeof(ReceiptSMSControl),
                    }, "SMSReceipt")
                );
        }
    }
}
