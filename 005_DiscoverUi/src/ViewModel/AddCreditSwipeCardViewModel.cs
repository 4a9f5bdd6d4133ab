/*
 * Runs the card-swipe step of adding credit. The caller sets the amount through SetAmount and may
 * set InfoTransaction, then loading the view builds the localized text, gets the stored-value
 * reload activity from the session, gives it the transaction and amount, and listens for a valid
 * card swipe. A valid swipe asks the messenger for the processing dialog. Unloading clears the
 * transaction and the subscription, and Cancel completes the activity.
 */
using CreditHandler;
using Discover.Ui.Activities;
using Discover.Ui.Model;
using Discover.Ui.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using SessionService;
using System;
using System.Windows;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
    public class AddCreditSwipeCardViewModel : ViewModelBase
    {
        private string addCreditSwipeCardText;
        private string cancelText;
        /// <summary>
        /// ViewLoaded reads this once, so it must be set before the view loads to reach both the
        /// text and the activity.
        /// </summary>
        private decimal amount;
        private string storedValueName;
        private readonly iSessionService sessionService;
        private readonly iCreditHandlerService creditHandlerService;
        /// <summary>
        /// Fetched again on every load; ViewUnloaded and Cancel use this reference, so both need
        /// ViewLoaded to have run first.
        /// </summary>
        private iStoredValueCreditReloadActivity storedValueCreditReloadActivity;
        private readonly iLanguageService languageService;
        public ICommand ViewLoadedCommand { get; private set; }
        public ICommand ViewUnloadedCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public string AddCreditSwipeCardText
        {
            get
            {
                return addCreditSwipeCardText;
            }
            set
            {
                addCreditSwipeCardText = value;
                RaisePropertyChanged("AddCreditSwipeCardText");
            }
        }
        public string CancelText
        {
            get
            {
                return cancelText;
            }
            set
            {
                cancelText = value;
                RaisePropertyChanged("CancelText");
            }
        }
        public TransactionDto InfoTransaction { get; set; }

        public AddCreditSwipeCardViewModel(iSessionService sessionService, iCreditHandlerService creditHandlerService, iLanguageService languageService)
        {
            this.sessionService = sessionService;
            this.creditHandlerService = creditHandlerService;
            this.languageService = languageService;

            CancelCommand = new RelayCommand(Cancel);
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
            ViewUnloadedCommand = new RelayCommand(ViewUnloaded);
        }

        public void ViewLoaded()
        {
            // "c" formats the amount as currency in the current culture, for example 20 becomes
            // "$20.00" in en-US; the template gets it as {0} and the stored value name as {1}.
            AddCreditSwipeCardText = string.Format(languageService.GetValue("ADD_CREDIT_SWIPE_CARD"), amount.ToString("c"), creditHandlerService.GetStoredValueName());
            // Falls back to the literal "CANCEL" when no translation is found.
            CancelText = languageService.GetValue("CANCEL") ?? "CANCEL";
            storedValueName = creditHandlerService.GetStoredValueName();
            storedValueCreditReloadActivity = sessionService.GetActivity<iStoredValueCreditReloadActivity>(true);
            storedValueCreditReloadActivity.SetInfoTransaction(InfoTransaction);
            storedValueCreditReloadActivity.SetReloadAmount(amount);
            // Each load adds a handler, so loads must pair with unloads or one swipe will open the
            // dialog more than once.
            storedValueCreditReloadActivity.ValidMsrSwipe += StoredValueCreditReloadActivity_ValidMsrSwipe;
        }

        private void ViewUnloaded()
        {
            InfoTransaction = null;
            // Removing the handler keeps swipes after this view unloads from opening the
            // processing dialog.
            storedValueCreditReloadActivity.ValidMsrSwipe -= StoredValueCreditReloadActivity_ValidMsrSwipe;
        }

        public void SetAmount(decimal amount)
        {
            this.amount = amount;
        }

        private void StoredValueCreditReloadActivity_ValidMsrSwipe(object sender, EventArgs e)
        {
            // Invoke runs the send on the UI thread and waits for it to finish.
            Application.Current.Dispatcher.Invoke(() =>
            {
                MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage()
                {
                    UserControlType = typeof(AddCreditProcessingControl),
                    DialogTimeout = new DialogTimeoutMessage()
                    {
                        Name = "AddCreditProcessing",
                        Timeout = 10000
                    }
                },"AddCreditProcessing"));
            });
            
        }

        private void Cancel()
        {
            // Completes the activity with a null result before sending the Cancel notification.
            sessionService.Complete(storedValueCreditReloadActivity, null);
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage() { }, "Cancel"));
        }
    }
}
