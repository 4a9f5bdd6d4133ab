/*
 * Backs the invalid-number notice in the text-receipt flow. ReceiptSMSViewModel sets Transaction
 * and PhoneNumber before it asks for this dialog. Loading the view builds the notice text and
 * starts listening for dialog timeout messages, and unloading stops listening. The first timeout
 * hands the transaction back to the shared ReceiptSMSViewModel and reopens its control.
 */
using CreditHandler;
using Discover.Ui.Model;
using Discover.Ui.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using System.Windows;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// Notice for an invalid phone number. On timeout it returns to the SMS entry with the same
    /// transaction.
    /// </summary>
    public class ReceiptSMSValidationFailedViewModel : ViewModelBase
    {
        private iLanguageService languageService;
        private string phoneInvalidText;

        public ICommand ViewLoadedCommand { get; private set; }
        public ICommand ViewUnloadedCommand { get; private set; }

        /// <summary>
        /// Kept only to be handed back to ReceiptSMSViewModel when the dialog times out.
        /// </summary>
        public TransactionDto Transaction { get; set; }
        /// <summary>
        /// Set by the caller before the view loads, because ViewLoaded reads it to build the
        /// notice.
        /// </summary>
        public string PhoneNumber { get; set; }

        public string PhoneInvalidText
        {
            get { return phoneInvalidText; }
            set { phoneInvalidText = value; RaisePropertyChanged(nameof(PhoneInvalidText)); }
        }

        public ReceiptSMSValidationFailedViewModel(iLanguageService languageService)
        {
            this.languageService = languageService;
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
            ViewUnloadedCommand = new RelayCommand(ViewUnloaded);
        }

        private void ViewLoaded()
        {
            // If the lookup returns null, the "{0}" fallback shows the bare number; a number 123
            // then gives "123".
            PhoneInvalidText = string.Format(languageService.GetValueToUpper("PHONE_INVALID") ?? "{0}", PhoneNumber);
            // The handler does not check which dialog timed out, so any timeout message of this
            // type while the view is loaded triggers the return.
            MessengerInstance.Register<NotificationMessage<DialogTimeoutMessage>>(this, DialogueTimedOut, false);
        }

        private void ViewUnloaded()
        {
            // Without this, a timeout arriving after the view has gone would still reopen the SMS
            // entry.
            MessengerInstance.Unregister<NotificationMessage<DialogTimeoutMessage>>(this, DialogueTimedOut);
        }

        private void DialogueTimedOut(NotificationMessage<DialogTimeoutMessage> msg)
        {
            // Invoke runs the switch on the UI thread and waits for it, whichever thread sent the
            // message.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Unregistering first makes sure a second timeout message cannot reopen the entry
                // again.
                MessengerInstance.Unregister<NotificationMessage<DialogTimeoutMessage>>(this, DialogueTimedOut);
                // SimpleIoc returns the default instance, the same one that backs the SMS entry,
                // so it gets this sale back.
                SimpleIoc.Default.GetInstance<ReceiptSMSViewModel>().Transaction = Transaction;
                MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage
                {
                    UserControlType = typeof(ReceiptSMSControl)
                }, "SMSReceipt"));
            });
        }
    }
}
