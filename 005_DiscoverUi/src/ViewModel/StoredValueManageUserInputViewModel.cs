/*
 * Prompts the user to manage their stored-value account, with the stored value name inserted into
 * localized text, and offers a cancel button. Loading fills the prompt and the cancel label and
 * fetches the stored-value activity from the session. Cancel completes that activity and sends a
 * "CancelStoredValueManagement" dialog message that names no control and no timeout. Cancel
 * depends on load having run first, since that is where the activity is set.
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
	public class StoredValueManageUserInputViewModel : ViewModelBase
	{
        private string userInputMessage;
        private string cancelText;
        private iStoredValueActivity storedValueActivity;
        private iLanguageService languageService;
        private iSessionService sessionService;
        private iCreditHandlerService creditHandlerService;

        public ICommand CancelCommand { get; private set; }
        public ICommand ViewLoadedCommand { get; private set; }
        public ICommand ViewUnloadedCommand { get; private set; }
        public string UserInputMessage
        {
            get { return userInputMessage; }
            set { userInputMessage = value; RaisePropertyChanged("UserInputMessage"); }
        }
        public string CancelText
        {
            get { return cancelText; }
            set { cancelText = value; RaisePropertyChanged("CancelText"); }
        }

        public StoredValueManageUserInputViewModel(iSessionService sessionService, iCreditHandlerService creditHandlerService, iLanguageService languageService)
        {
            this.sessionService = sessionService;
            this.languageService = languageService;
            this.creditHandlerService = creditHandlerService;

            CancelCommand = new RelayCommand(Cancel);
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
            ViewUnloadedCommand = new RelayCommand(ViewUnloaded);
        }

        private void ViewLoaded()
        {
            UserInputMessage = string.Format(languageService.GetValueToUpper("STORED_VALUE_MANAGE_USER"), creditHandlerService.GetStoredValueName());
            CancelText = languageService.GetValueToUpper("CANCEL");
            // The activity is read here only so that Cancel can hand it back to the session.
            storedValueActivity = sessionService.GetActivity<iStoredValueActivity>();
        }

        private void ViewUnloaded()
        {
            // Only the prompt is cleared; CancelText and the activity stay until the next load
            // overwrites them.
            UserInputMessage = string.Empty;
        }

        private void Cancel()
        {
            // The session completes the activity before the cancel message goes out.
            sessionService.Complete(storedValueActivity);
            // Both UserControlType and DialogTimeout are null, so this message carries no next
            // control and no timeout, only its notification key.
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage()
            {
                UserControlType = null,
                DialogTimeout = null
            }, "CancelStoredValueManagement"));
        }
    }
}
