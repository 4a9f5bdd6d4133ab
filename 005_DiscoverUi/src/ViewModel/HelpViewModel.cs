/*
 * Fetches its title, body and close-button texts, upper-cased, from the language service each time
 * the view loads. Close sends a notification carrying an empty DialogWindowMessage.
 */
using Discover.Ui.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// Help panel opened from the bottom menu; Close closes the dialog.
    /// </summary>
    public class HelpViewModel : ViewModelBase
    {
        private iLanguageService languageService;
        private string helpTitleText;
        private string helpText;
        private string closeText;

        public ICommand CloseCommand { get; private set; }
        public ICommand ViewLoadedCommand { get; private set; }

        public string HelpTitleText
        {
            get { return helpTitleText; }
            set { helpTitleText = value; RaisePropertyChanged(nameof(HelpTitleText)); }
        }

        public string HelpText
        {
            get { return helpText; }
            set { helpText = value; RaisePropertyChanged(nameof(HelpText)); }
        }

        public string CloseText
        {
            get { return closeText; }
            set { closeText = value; RaisePropertyChanged(nameof(CloseText)); }
        }

        public HelpViewModel(iLanguageService languageService)
        {
            this.languageService = languageService;
            CloseCommand = new RelayCommand(Close);
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
        }

        /// <summary>
        /// Texts are fetched on every load rather than in the constructor, so a language change
        /// shows the next time help opens.
        /// </summary>
        private void ViewLoaded()
        {
            HelpTitleText = languageService.GetValueToUpper("HELP");
            HelpText = languageService.GetValueToUpper("HELP_TEXT");
            CloseText = languageService.GetValueToUpper("CLOSE_TEXT");
        }

        private void Close()
        {
            // Only the notification text identifies the request; the message itself carries no
            // control type or timeout.
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage(), "CloseHelp"));
        }
    }
}
