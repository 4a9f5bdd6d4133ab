/*
 * Backs an out-of-service screen. When the view reports it has loaded, the localized message is
 * fetched in upper case and published for binding. The login command broadcasts a request for a
 * login dialog through the MVVM Light messenger. OutOfServiceMessage stays unset until
 * ViewLoadedCommand runs.
 */
using System.Windows.Input;
using Discover.Ui.Model;
using Discover.Ui.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;

namespace Discover.Ui.ViewModel
{
    public class OutOfServiceViewModel : ViewModelBase
    {
        private string outOfServiceMessage;
        private iLanguageService languageService;

        public ICommand LoginCommand { get; private set; }
        public ICommand ViewLoadedCommand { get; private set; }

        public string OutOfServiceMessage
        {
            get
            {
                return outOfServiceMessage;
            }

            set
            {
                outOfServiceMessage = value;
                // Raising the change by name lets bound views pick up a message set after binding,
                // as ViewLoaded does.
                RaisePropertyChanged("OutOfServiceMessage");
            }
        }

        public OutOfServiceViewModel(iLanguageService languageService)
        {
            this.languageService = languageService;
            this.LoginCommand = new RelayCommand(Login);
            this.ViewLoadedCommand = new RelayCommand(ViewLoaded);
        }

        private void ViewLoaded()
        {
            OutOfServiceMessage = this.languageService.GetValueToUpper("OUT_OF_SERVICE");
        }

        private void Login()
        {
            // Only posts a message tagged "Exit OOS"; whichever listener handles it decides what
            // opens.
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage() { UserControlType = typeof(LogInControl), DialogTimeout = new DialogTimeoutMessage() { Timeout = 20000 } }, "Exit OOS"));
        }
    }
}
