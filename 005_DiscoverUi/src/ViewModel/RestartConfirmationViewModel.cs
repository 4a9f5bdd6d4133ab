/*
 * Backs a restart confirmation dialog. When the view reports it has loaded, the message and button
 * captions are fetched from the injected language service. Yes starts a system restart, and Cancel
 * asks through the messenger for the dialog to close. The texts stay unset until ViewLoadedCommand
 * runs.
 */
using LanguageService;
using Discover.Ui.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Diagnostics;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
    public class RestartConfirmationViewModel : ViewModelBase
    {
        private string _message;
        private string _yesText;
        private string _cancelText;
        /// <summary>
        /// Stored without a null check, so a null service fails only when the view loads.
        /// </summary>
        private iLanguageService languageService;

        #region Commands

        public ICommand YesCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public ICommand ViewLoadedCommand { get; private set; }

        #endregion

        #region Binding Properties

        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                RaisePropertyChanged("Message");
            }
        }

        public string YesText
        {
            get => _yesText;
            set
            {
                _yesText = value;
                RaisePropertyChanged("YesText");
            }
        }

        public string CancelText
        {
            get => _cancelText;
            set
            {
                _cancelText = value;
                RaisePropertyChanged("CancelText");
            }
        }

        #endregion

        #region Ctor
        public RestartConfirmationViewModel(iLanguageService languageService)
        {
            this.languageService = languageService;

            YesCommand = new RelayCommand(Yes);
            CancelCommand = new RelayCommand(Cancel);
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Every setter raises change notification, so bindings refresh once these lookups finish.
        /// </summary>
        private void ViewLoaded()
        {
            Message = languageService.GetValueToUpper("RESTART_CONFIRMATION");
            YesText = languageService.GetValueToUpper("YES");
            CancelText = languageService.GetValueToUpper("CANCEL");
        }

        private void Yes()
        {
            // The -r flag restarts the machine after a one-second delay (-t 1), with no console
            // window. A failed start throws out of the command.
            Process.Start(new ProcessStartInfo
            {
                CreateNoWindow = true,
                FileName = "shutdown.exe",
                Arguments = "-r -t 1"
            });
        }

        private void Cancel()
        {
            // Receivers must match the "CloseDialogue" notification string exactly, or the dialog
            // stays open.
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage() { UserControlType = null }, "CloseDialogue"));
        }
        #endregion
    }
}
