/*
 * View model for a dialog telling the user that configuration changes were not saved. Its texts
 * come from the language service in upper case each time the view loads. OK sends an
 * administrative-menu notification tagged "NextMenu" that carries the NextMenu type. Cancel sends
 * a dialog-window notification tagged "Cancel" with a null control type. NextMenu must be set
 * before OK is pressed, and unloading the view clears it.
 */
using System;
using Discover.Ui.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace Discover.Ui.ViewModel
{
    public class AdminChangesNotSavedViewModel : ViewModelBase
    {
        #region Fields

        private string _configNotSavedText;
        private string _okText;
        private string _cancelText;
        private LanguageService.iLanguageService languageService;
        #endregion
        #region Commands
        public System.Windows.Input.ICommand OKCommand { get; private set; }
        public System.Windows.Input.ICommand CancelCommand { get; private set; }
        public System.Windows.Input.ICommand ViewLoadedCommand { get; private set; }
        public System.Windows.Input.ICommand ViewUnloadedCommand { get; private set; }

        #endregion
        #region Properties

        /// <summary>
        /// User control type that OK asks to navigate to; if it is unset or already cleared by
        /// unloading, OK sends null.
        /// </summary>
        public Type NextMenu { get; set; }

        public string ConfigNotSavedText
        {
            get { return _configNotSavedText; }
            set
            {
                _configNotSavedText = value;
                RaisePropertyChanged("ConfigNotSavedText");
            }
        }


        public string OKText
        {
            get { return _okText; }
            set
            {
                _okText = value;
                RaisePropertyChanged("OKText");
            }
        }
        public string CancelText
        {
            get { return _cancelText; }
            set
            {
                _cancelText = value;
                RaisePropertyChanged("CancelText");
            }
        }
        #endregion

        public AdminChangesNotSavedViewModel(LanguageService.iLanguageService lngSvc)
        {
            languageService = lngSvc;
            //Instaniate commands

            #region Relay Commands
            OKCommand = new RelayCommand(OK);
            CancelCommand = new RelayCommand(Cancel);
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
            ViewUnloadedCommand = new RelayCommand(ViewUnloaded);
            #endregion
        }

        private void ViewLoaded()
        {
            // Texts are fetched on every load, so the dialog shows the current language each time
            // it opens.
            ConfigNotSavedText = languageService.GetValueToUpper("CONFIGURATION_CHANGES_NOT_SAVED");
            OKText = languageService.GetValueToUpper("OK");
            CancelText = languageService.GetValueToUpper("CANCEL");
        }
        private void ViewUnloaded()
        {
            // Clearing the target means the next showing of the dialog can't reuse a stale
            // destination.
            NextMenu = null;
        }
        private void OK()
        {
            // Carries NextMenu to whichever recipient handles "NextMenu" notifications.
            MessengerInstance.Send(new NotificationMessage<AdministrativeMenuMessage>(new AdministrativeMenuMessage() { UserControlType = NextMenu }, "NextMenu"));
        }

       
        private void Cancel()
        {
            // A null control type with the "Cancel" tag tells the receiver no new control is to be
            // shown.
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage() { UserControlType = null }, "Cancel"));
        }
    }
}
