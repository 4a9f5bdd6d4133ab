/*
 * Drives the age-restriction dialog. When the view loads it reads the PIN override setting and
 * shows one of two panels: an alert panel or an operator PIN panel. Operator opens the login
 * dialog in age-restriction mode, and OK and Cancel both ask for the dialog to be closed by
 * sending "CloseAgeRestrictionDialogue" through the Messenger. All labels come from the language
 * service and are set once in the constructor, so a language change reaches them only in a new
 * instance.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using Discover.Ui.Model;
using Discover.Ui.View;
using GalaSoft.MvvmLight.Ioc;
using LanguageService;
using ConfigurationService;
using SessionService;
using Microsoft.Win32;
using ShoppingCartService;
using System.Threading;
using System.Windows.Interop;
using System.Security.Cryptography;
using CreditHandler;
using static ConfigurationService.SettingNames;
using NLog;
using DeviceService;
using DeviceService.Devices;
using DatabaseService;
using Discover.Ui.ViewModel;

namespace Discover.Ui.ViewModel
{
    public class AgeRestrictionsViewModel : ViewModelBase
    {
        #region Commands
        /// <summary>
        /// Bound to the operator button, which opens the login dialog for the PIN override.
        /// </summary>
        public ICommand OperatorCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public ICommand OkCommand { get; private set; }
        public ICommand ViewLoadedCommand { get; private set; }
        public ICommand ViewUnloadedCommand { get; private set; }
        #endregion

        #region Properties
        public String SeeTheAttendant
        {
            get => this.seeTheAttendant;
            set
            {
                seeTheAttendant = value;
                RaisePropertyChanged("SeeTheAttendant");
            }
        }
        public String SeeTheAttendantFrontDeskText
        {
            get => this.seeTheAttendantFrontDeskText;
            set
            {
                seeTheAttendantFrontDeskText = value;
                RaisePropertyChanged("SeeTheAttendantFrontDeskText");
            }
        }

        public String OperatorText
        {
            get => this.operatorText;
            set
            {
                operatorText = value;
                RaisePropertyChanged("OperatorText");
            }
        }

        public String OkText
        {
            get => this.okText;
            set
            {
                okText = value;
                RaisePropertyChanged("OkText");
            }
        }

        public String CancelText
        {
            get => this.cancelText;
            set
            {
                cancelText = value;
                RaisePropertyChanged("CancelText");
            }
        }

        /// <summary>
        /// Set together with RestrictionPinOnVisibility in ViewLoaded, so exactly one of the two
        /// panels is Visible and the other is Collapsed.
        /// </summary>
        public Visibility RestrictionAlertOnVisibility
        {
            get => this.restrictionAlertOnVisibility;
            set
            {
                restrictionAlertOnVisibility = value;
                RaisePropertyChanged("RestrictionAlertOnVisibility");
            }
        }

        public Visibility RestrictionPinOnVisibility
        {
            get => this.restrictionPinOnVisibility;
            set
            {
                restrictionPinOnVisibility = value;
                RaisePropertyChanged("RestrictionPinOnVisibility");
            }
        }
        #endregion

        #region Variables
        private String seeTheAttendant;
        private String seeTheAttendantFrontDeskText;
        private String operatorText;
        private String okText;
        private String cancelText;
        private Visibility restrictionAlertOnVisibility;
        private Visibility restrictionPinOnVisibility;
        #endregion

        private iSessionService sessionService;
        private iLanguageService languageService;
        private iConfigurationService configurationService;
        /// <summary>
        /// The labels are looked up with GetValue, not GetValueToUpper, so they keep the casing
        /// stored for the language.
        /// </summary>
        public AgeRestrictionsViewModel(iSessionService sessionService, iLanguageService languageService, iConfigurationService configurationService)
        {
            this.sessionService = sessionService;
            this.languageService = languageService;
            this.configurationService = configurationService;

            OperatorCommand = new RelayCommand(Operator);
            CancelCommand = new RelayCommand(Cancel);
            OkCommand = new RelayCommand(OK);
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
            ViewUnloadedCommand = new RelayCommand(ViewUnloaded);
            OkText = this.languageService.GetValue("OK");
            CancelText = this.languageService.GetValue("CANCEL");
            SeeTheAttendant = this.languageService.GetValue("SEE_ATTENDANT");
            SeeTheAttendantFrontDeskText = this.languageService.GetValue("SEE_ATTENDANT_PURCHASE_FRONTDESK");
            OperatorText = this.languageService.GetValue("OPERATOR");
        }

        private void ViewUnloaded()
        {
            
        }

        /// <summary>
        /// The panels are chosen on every load, so a change to the override setting takes effect
        /// the next time the dialog opens.
        /// </summary>
        private void ViewLoaded()
        {
            // When the setting comes back true, the alert panel is shown and the PIN panel is
            // collapsed; any other result shows the PIN panel instead.
            if(configurationService.GetValue(ConfigurationService.SettingNames.AGERESTRICTION_PIN_OVERRIDE, true) == true)
            {
                RestrictionPinOnVisibility = Visibility.Collapsed;
                RestrictionAlertOnVisibility = Visibility.Visible;
            }
            else
            {
                RestrictionPinOnVisibility = Visibility.Visible;
                RestrictionAlertOnVisibility = Visibility.Collapsed;
            }
        }

        private void Operator()
        {
            // The flag is set on the shared LogInViewModel before the login dialog is requested,
            // so the login screen already knows it is in age-restriction mode when it opens.
            SimpleIoc.Default.GetInstance<LogInViewModel>().OperatorAgeRestrictionLogin = true;
            // The login dialog carries a named timeout of 20000 ("OpMenuLogin"), so its receiver
            // can close it if nobody logs in.
            Messenger.Default.Send(
                    new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage()
                    {
                        UserControlType = typeof(LogInControl),
                        DialogTimeout = new DialogTimeoutMessage() { Name = "OpMenuLogin", Timeout = 20000 }
                    },
                    "LoginMenu"));
        }
        /// <summary>
        /// Cancel and OK send the same close request; nothing else about the session or cart
        /// changes here.
        /// </summary>
        private void Cancel()
        {
            Messenger.Default.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage() { }, "CloseAgeRestrictionDialogue"));
        }

        /// <summary>
        /// Same message as Cancel.
        /// </summary>
        private void OK()
        {
            Messenger.Default.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage() { }, "CloseAgeRestrictionDialogue"));
        }
    }
}
