/*
 * Runs a numeric keypad login dialog that checks an entered code against a stored setting and
 * navigates on success. Two public flags pick the mode: operator menu password, age restriction
 * PIN, or admin password. They are set before the view loads and cleared when it unloads. Keypad
 * commands build the plain password and refresh a starred copy for display. LoginCommand compares
 * the code with the setting for the current mode and then sends the matching navigation message or
 * raises an alert. While the view is loaded, any dialog timeout notification closes the login with
 * a LogInTimeout message.
 */
using Discover.Ui.Model;
using Discover.Ui.View;
using ShoppingCartService;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using ConfigurationService;
using GalaSoft.MvvmLight.Ioc;
using DatabaseService;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class LogInViewModel : ViewModelBase
    {

        #region Private Vars

        /// <summary>
        /// Holds one asterisk per password character and is rebuilt by DisplayPasswordChars.
        /// </summary>
        private string maskedPassword;
        private string clearText;
        private string deleteText;
        private string loginText;
        private string cancelText;
        /// <summary>
        /// Plain characters as typed; emptied on load, on unload and by Clear.
        /// </summary>
        private string password;
        /// <summary>
        /// Counts wrong age-restriction PINs since the last reset; it is reset to 0 on unload or
        /// after the failure screen.
        /// </summary>
        private int entryAttempts = 0;
        /// <summary>
        /// Set when the age-restriction PIN matches; only the constructor sets it back to false,
        /// and Unloaded leaves it as it is.
        /// </summary>
        public bool isAgeRestrictionPinSuccess = false;
        private iLanguageService languageService;
        private iConfigurationService configurationService;

        #endregion

        #region Commands
        /// <summary>
        /// Gets the LoginCommand.
        /// </summary>
        public System.Windows.Input.ICommand LoginCommand { get; private set; }

        /// <summary>
        /// Gets the CancelCommand.
        /// </summary>
        public System.Windows.Input.ICommand CancelCommand { get; private set; }

        /// <summary>
        /// Gets the EnterNumberCommand.
        /// </summary>
        public System.Windows.Input.ICommand EnterNumberCommand { get; private set; }

        /// <summary>
        /// Gets the ClearCommand.
        /// </summary>
        public System.Windows.Input.ICommand ClearCommand { get; private set; }

        /// <summary>
        /// Gets the DeleteCommand.
        /// </summary>
        public System.Windows.Input.ICommand DeleteCommand { get; private set; }

        /// <summary>
        /// Gets the ViewLoadedCommand.
        /// </summary>
        public System.Windows.Input.ICommand ViewLoadedCommand { get; private set; }

        /// <summary>
        /// Gets the ViewUnloadedCommand.
        /// </summary>
        public System.Windows.Input.ICommand ViewUnloadedCommand { get; private set; }

        #endregion

        #region Public Properties

        public string MaskedPassword
        {
            get
            {
                return maskedPassword;
            }

            set
            {
                maskedPassword = value;
                RaisePropertyChanged("MaskedPassword");
            }
        }

        public string ClearText
        {
            get
            {
                return clearText;
            }

            set
            {
                clearText = value;
                RaisePropertyChanged("ClearText");
            }
        }

        public string DeleteText
        {
            get
            {
                return deleteText;
            }

            set
            {
                deleteText = value;
                RaisePropertyChanged("DeleteText");
            }
        }

        public string LoginText
        {
            get
            {
                return loginText;
            }

            set
            {
                loginText = value;
                RaisePropertyChanged("LoginText");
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

        /// <summary>
        /// These two flags choose the branch in CheckPassword and must be set before LoginCommand
        /// runs; Unloaded clears both. With both true, no branch matches and Login does nothing.
        /// </summary>
        public bool OperatorAgeRestrictionLogin { get; set; }
        public bool OperatorMenuLogin { get; set; }

        #endregion

        #region Constructor

        public LogInViewModel(iLanguageService languageService, iConfigurationService configurationService)
        {
            this.languageService = languageService;
            this.configurationService = configurationService;

            LoginCommand = new RelayCommand(Login);
            CancelCommand = new RelayCommand(Cancel);
            EnterNumberCommand = new RelayCommand<string>(EnterNumber);
            ClearCommand = new RelayCommand(Clear);
            DeleteCommand = new RelayCommand(Delete);
            this.ViewLoadedCommand = new RelayCommand(this.Loaded);
            this.ViewUnloadedCommand = new RelayCommand(this.Unloaded);

            isAgeRestrictionPinSuccess = false;
        }

        #endregion

        #region Private Methods

        private void Loaded()
        {
            // Listens for dialog timeouts only while the view is loaded; Unloaded removes this
            // registration.
            MessengerInstance.Register<NotificationMessage<DialogTimeoutMessage>>(this, DialogueTimedOut);

            ClearText = languageService.GetValueToUpper("CLEAR");
            DeleteText = languageService.GetValueToUpper("DELETE_SHORT");

            LoginText = languageService.GetValueToUpper("LOGIN");
            CancelText = languageService.GetValueToUpper("CANCEL");

            // The age-restriction mode relabels the button as VERIFY; every other mode keeps
            // LOGIN.
            if (OperatorMenuLogin == false && OperatorAgeRestrictionLogin == true)
            {
                LoginText = languageService.GetValueToUpper("VERIFY");
            }
            else
            {
                LoginText = languageService.GetValueToUpper("LOGIN");
            }

            // Each showing starts with an empty code.
            password = string.Empty;
        }

        private void Unloaded()
        {
            MessengerInstance.Unregister<NotificationMessage<DialogTimeoutMessage>>(this, DialogueTimedOut);
            this.password = string.Empty;
            this.MaskedPassword = string.Empty;
            // Resetting the mode flags means the opener must set them again before the next load,
            // or the admin branch applies.
            OperatorMenuLogin = false;
            OperatorAgeRestrictionLogin = false; ;
            entryAttempts = 0;
        }

        private void Login()
        {
            CheckPassword();
        }

        private void Cancel()
        {
            // Sends an empty dialog message named Cancel; any closing is done by whoever receives
            // it.
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage(), "Cancel"));
        }

        private void EnterNumber(string num)
        {
            // Appends the command parameter as given: pressing 7 after 12 gives 127 and a mask of
            // ***.
            password += num;
            DisplayPasswordChars();
        }

        private void Clear()
        {
            password = string.Empty;
            DisplayPasswordChars();
        }

        private void Delete()
        {
            // Drops the last character; a length of 1 or 0 both end as an empty string, so Delete
            // on an empty code leaves it empty.
            if (password.Length > 1)
            {
                password = password.Remove(password.Length - 1, 1);
            }
            else
            {
                password = string.Empty;
            }
            DisplayPasswordChars();
        }

        private void DisplayPasswordChars()
        {
            // The mask is rebuilt from scratch with one star per character, and each += raises a
            // change notification.
            MaskedPassword = string.Empty;

            foreach (var pass in password)
            {
                MaskedPassword += "*";
            }
        }

        private void CheckPassword()
        {
            // Operator menu mode compares the code with the PASSWORD setting.
            if (OperatorMenuLogin == true && OperatorAgeRestrictionLogin == false)
            {
                if (password == configurationService.GetValue(ConfigurationService.SettingNames.PASSWORD))
                {
                    MessengerInstance.Send(new NotificationMessage<OperatorMenuMessage>(new OperatorMenuMessage(), "GotoOpMenu"));
                }
                else
                {
                    // On failure the entered code stays in place, and the alert is the only
                    // feedback.
                    MessageExtension.CreateNew(MessageTypes.Alert, null, "OperatorMenuLoginFailure", "", null, "");
                    return;
                }
            }
            else if (OperatorMenuLogin == false && OperatorAgeRestrictionLogin == true)
            {
                // Only two wrong PINs are compared; the next press is not checked. Trace: wrong
                // (0→1), wrong (1→2), then the next Login shows AgeRestrictionsPinFailedControl
                // for 3000 ms and resets the count to 0.
                if (entryAttempts < 2)
                {
                    var operatorPasswordAgeRes = configurationService.GetValue(ConfigurationService.SettingNames.AGERESTRICTION_PIN);
                    if (password == operatorPasswordAgeRes)
                    {
                        // The success flag is set before the dialog is closed and before
                        // ShoppingCartViewModel resends the product.
                        isAgeRestrictionPinSuccess = true;
                        MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage(), "CloseLoginDialogue"));
                        SimpleIoc.Default.GetInstance<ShoppingCartViewModel>().ReSendTheProduct();
                    }
                    else
                    {
                        entryAttempts++;
                        // A wrong PIN clears the code, unlike a failure in the other two modes.
                        Clear();
                        MessageExtension.CreateNew(MessageTypes.Alert, null, "OperatorAgeRestrictionLoginFailure", "", null, "");
                    }
                }
                else
                {
                    // Resetting here gives a fresh pair of attempts after the failure screen.
                    entryAttempts = 0;
                    MessengerInstance
                        .Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage()
                        {
                            UserControlType = typeof(AgeRestrictionsPinFailedControl),
                            DialogTimeout = new DialogTimeoutMessage()
                            {
                                Name = "ViewEntryFailed",
                                Timeout = 3000,
                            }
                        }, "AgeRestrictionsPinFailedControl"));
                }
            }
            else if (OperatorMenuLogin == false && OperatorAgeRestrictionLogin == false)
            {
                // Admin mode applies when both flags are false, which is also the state after
                // Unloaded.
                if (password == configurationService.GetValue(ConfigurationService.SettingNames.ADMINPASSWORD))
                {
                    // Always reset this setting before attempting login to Admin menu
                    configurationService.SaveToDB(ConfigurationService.SettingNames.OUTOFSERVICELOCKENABLED, "false", false, false);
                    MessengerInstance.Send(new NotificationMessage<AdministrativeMenuMessage>(new AdministrativeMenuMessage() { UserControlType = typeof(AdminMainMenuControl) }, "GotoMainMenu"));
                }
                else
                {
                    MessageExtension.CreateNew(MessageTypes.Alert, null, "AdminMenuLoginFailure", "", null, "");
                }
            }
        }

        private void DialogueTimedOut(NotificationMessage<DialogTimeoutMessage> msg)
        {
            // Reacts to any DialogTimeoutMessage notification, whatever its name, and sends
            // LogInTimeout from the UI dispatcher.
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
                MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage()
                {
                    UserControlType = null,
                }, "LogInTimeout"));
            }));
        }

        #endregion
    }
}
