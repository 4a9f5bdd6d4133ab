/*
 * Drives the screen that asks the customer to present a card for a stored value credit reload. The
 * caller sets the amount through SetAmount and the InfoTransaction property before the view loads,
 * because ViewLoaded copies both into the reload activity it takes from the session service.
 * ViewLoaded also subscribes to the activity's swipe and read-error events, and ViewUnloaded
 * removes the same handlers. A valid swipe opens the processing dialog, a read error shows a short
 * message dialog, and Cancel completes the activity and sends a Cancel message.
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
    public class AddCreditPresentCardViewModel : ViewModelBase
    {
        public ICommand ViewLoadedCommand { get; private set; }
        public ICommand ViewUnloadedCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public string AddCreditSwipeCardText
        {
            get { return this.addCreditSwipeCardText; }
            set
            {
                this.addCreditSwipeCardText = value;
                this.RaisePropertyChanged(nameof(this.AddCreditSwipeCardText));
            }
        }
        public string CancelText
        {
            get { return this.cancelText; }
            set
            {
                this.cancelText = value;
                this.RaisePropertyChanged(nameof(this.CancelText));
            }
        }
        /// <summary>
        /// Handed to the reload activity on each ViewLoaded, so setting it after the view has
        /// loaded has no effect until the next load.
        /// </summary>
        public TransactionDto InfoTransaction { get; set; }
        private SessionService.iSessionService sessionService;
        private iCreditHandlerService creditHandlerService;
        private iStoredValueCreditReloadActivity storedValueCreditReloadActivity;
        private LanguageService.iLanguageService languageService;
        private string addCreditSwipeCardText;
        private string cancelText;
        /// <summary>
        /// Reload amount from SetAmount, shown on screen and passed to the activity; it stays 0
        /// until SetAmount is called.
        /// </summary>
        private decimal amount;
        private string storedValueName;

        public AddCreditPresentCardViewModel(
            iSessionService sessionService,
            iCreditHandlerService creditHandlerService,
            LanguageService.iLanguageService languageService
        ){
            this.sessionService = sessionService;
            this.creditHandlerService = creditHandlerService;
            this.languageService = languageService;

            this.CancelCommand = new RelayCommand(Cancel);
            this.ViewLoadedCommand = new RelayCommand(ViewLoaded);
            this.ViewUnloadedCommand = new RelayCommand(ViewUnloaded);
        }

        public void ViewLoaded()
        {
            // The localized template receives the amount as currency and the stored value name;
            // for example, an amount of 20 under an en-US culture fills {0} with "$20.00".
            this.AddCreditSwipeCardText = string.Format(
                this.languageService.GetValueToUpper("ADD_CREDIT_SWIPE_CARD"),
                this.amount.ToString("c"),
                this.creditHandlerService.GetStoredValueName()
            );
            // Falls back to the literal when the language service returns null for the key.
            this.CancelText = this.languageService.GetValueToUpper("CANCEL") ?? "CANCEL";
            this.storedValueName = creditHandlerService.GetStoredValueName();
            // The activity is fetched on each load rather than in the constructor, so each load
            // works with the activity the session holds at that moment; ViewUnloaded and Cancel
            // rely on this field being set.
            this.storedValueCreditReloadActivity = this.sessionService.GetActivity<iStoredValueCreditReloadActivity>();
            this.storedValueCreditReloadActivity.SetInfoTransaction(this.InfoTransaction);
            this.storedValueCreditReloadActivity.SetReloadAmount(this.amount);
            // Subscribed on every load and removed in ViewUnloaded; the pair must stay matched, or
            // repeated loads would attach the handlers again and one swipe would open the dialog
            // more than once.
            this.storedValueCreditReloadActivity.ValidMsrSwipe += this.StoredValueCreditReloadActivity_ValidMsrSwipe;
            this.storedValueCreditReloadActivity.CardReadError += this.StoredValueCreditReloadActivity_CardReadError;
        }

        private void StoredValueCreditReloadActivity_CardReadError(
            object sender,
            DeviceService.Devices.CardReadErrorTypes e
        ){
            // Dispatcher.Invoke runs the dialog work on the UI thread, whichever thread the
            // activity raises the event on.
            System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                DialogMessageViewModel dialogMessage = SimpleIoc.Default.GetInstance<DialogMessageViewModel>();
                // The error type's member name is itself the language key; a key with no
                // translation yields the generic English text.
                dialogMessage.DialogMessage = this.languageService.GetValueToUpper(e.ToString()) ?? "Unknown Card Read Error";
                // Records this screen's control type as the dialog's ReturnType.
                dialogMessage.ReturnType = typeof(AddCreditPresentCardControl);

                // The message dialog is sent under the "Processing" token with a 3000 ms timeout.
                MessengerInstance.Send(
                    new NotificationMessage<DialogWindowMessage>(
                        new DialogWindowMessage
                        {
                            UserControlType = typeof(DialogMessageControl),
                            DialogTimeout = new DialogTimeoutMessage { Timeout = 3000 }
                        }, "Processing")
                );
            }));
        }

        private void ViewUnloaded()
        {
            this.storedValueCreditReloadActivity.ValidMsrSwipe -= this.StoredValueCreditReloadActivity_ValidMsrSwipe;
            this.storedValueCreditReloadActivity.CardReadError -= this.StoredValueCreditReloadActivity_CardReadError;
        }

        public void SetAmount(decimal amount)
        {
            this.amount = amount;
        }
        private void StoredValueCreditReloadActivity_ValidMsrSwipe(object sender, EventArgs e)
        {
            // Like the read-error handler, this marshals to the UI thread before sending the
            // message.
            System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                // Opens the processing screen with a 10000 ms timeout named "AddCreditProcessing".
                MessengerInstance.Send(
                    new NotificationMessage<DialogWindowMessage>(
                        new DialogWindowMessage
                        {
                            UserControlType = typeof(AddCreditProcessingControl),
                            DialogTimeout = new DialogTimeoutMessage
                            {
                                Name = "AddCreditProcessing",
                                Timeout = 10000
                            }
                        }, "AddCreditProcessing"));
            }));
        }

        private void Cancel()
        {
            // Completes the activity obtained in ViewLoaded before sending the Cancel notification
            // with an empty dialog message.
            this.sessionService.Complete(this.storedValueCreditReloadActivity);
            MessengerInstance.Send(
                new NotificationMessage<DialogWindowMessage>(
                    new DialogWindowMessage(), "Cancel"
                )
            );
        }
    }
}
