/*
 * Shows a localized processing message while a stored-value account lookup runs, then moves the
 * dialog to the account control or the failure control depending on how it ends. On load it
 * fetches the stored-value activity from the session, subscribes to its success and failure events
 * and registers for dialog timeout notifications; unload removes all three, so load must run
 * before unload. Each outcome sends a DialogWindowMessage through the UI dispatcher, so the
 * message goes out on the UI thread whatever thread raised the event. On a timeout the activity is
 * set offline, and the choice of control depends on whether account info had already arrived.
 */
using Discover.Ui.Activities;
using Discover.Ui.Model;
using Discover.Ui.View;
using CreditHandler;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using SessionService;
using System.Windows;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
	public class StoredValueManageProcessingViewModel : ViewModelBase
	{
        private string _processingMsg;
        /// <summary>
        /// Fetched again on every load; unload and the timeout handler both use whichever instance
        /// the last load stored, so handlers are detached from the same object they were attached
        /// to.
        /// </summary>
        private iStoredValueActivity storedValueActivity;
        private iSessionService sessionService;
        private iCreditHandlerService creditHandlerService;
        private iLanguageService languageService;

        public ICommand ViewLoadedCommand { get; private set; }
        public ICommand ViewUnloadedCommand { get; private set; }
        public string ProcessingMsg
        {
            get { return _processingMsg; }
            set { _processingMsg = value; RaisePropertyChanged("ProcessingMsg"); }
        }

        public StoredValueManageProcessingViewModel(iSessionService sessionService, iCreditHandlerService creditHandlerService, iLanguageService languageService)
        {
            this.sessionService = sessionService;
            this.creditHandlerService = creditHandlerService;
            this.languageService = languageService;

            ViewLoadedCommand = new RelayCommand(ViewLoaded);
            ViewUnloadedCommand = new RelayCommand(ViewUnloaded);
        }

        private void ViewLoaded()
        {
            // A reload subscribes to whatever activity the session holds at that moment, not to
            // one kept from an earlier load.
            storedValueActivity = sessionService.GetActivity<iStoredValueActivity>();
            storedValueActivity.GetInfoSuccess += StoredValueActivity_GetInfoSuccess;
            storedValueActivity.GetInfoFailure += StoredValueActivity_GetInfoFailure;
            MessengerInstance.Register<NotificationMessage<DialogTimeoutMessage>>(this, DialogueTimedOut);

            // The stored value name fills placeholder {0} of the localized, upper-cased template.
            ProcessingMsg = string.Format(languageService.GetValueToUpper("STORED_VALUE_ACCOUNT_PROCESSING"), creditHandlerService.GetStoredValueName());
        }

        private void ViewUnloaded()
        {
            // Unregistering and removing the handlers here keeps a hidden view from reacting to
            // later lookups or timeouts.
            MessengerInstance.Unregister<NotificationMessage<DialogTimeoutMessage>>(this, DialogueTimedOut);
            storedValueActivity.GetInfoSuccess -= StoredValueActivity_GetInfoSuccess;
            storedValueActivity.GetInfoFailure -= StoredValueActivity_GetInfoFailure;
        }

        private void StoredValueActivity_GetInfoFailure(object sender, TransactionDto e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage()
                {
                    UserControlType = typeof(StoredValueManageFailControl)
                }, "StoredValueManageFailControl"));
            });
        }

        private void StoredValueActivity_GetInfoSuccess(object sender, TransactionDto e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage()
                {
                    UserControlType = typeof(StoredValueManageAccountControl)
                }, "StoredValueManageAccount"));
            });
        }

        /// <summary>
        /// Runs for any DialogTimeoutMessage notification while the view is loaded; the message
        /// content is not inspected.
        /// </summary>
        private void DialogueTimedOut(NotificationMessage<DialogTimeoutMessage> msg)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                storedValueActivity.SetOffline();
                // Null info means no result came back before the timeout, so the failure control
                // is shown under the key "GoBackToAccountManager". Otherwise the account control
                // opens with the same key the success path uses.
                if (storedValueActivity.Transaction.StoredValueInfo == null)
                {
                    MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage()
                    {
                        UserControlType = typeof(StoredValueManageFailControl)
                    }, "GoBackToAccountManager"));
                }
                else
                {
                    MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage()
                    {
                        UserControlType = typeof(StoredValueManageAccountControl)
                    }, "StoredValueManageAccount"));
                }
            });
        }
    }
}
