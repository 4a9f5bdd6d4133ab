/*
 * Backs the administrative main menu: each public ICommand is a RelayCommand that the constructor
 * binds to one private action, and the view invokes them. Menu and dialog actions do not change
 * the screen themselves; they send MvvmLight Messenger notifications carrying a control type and a
 * string token, and whoever is registered for that token opens or closes the view. Other actions
 * start Windows programs through Process.Start. The menu labels and the UCB console visibility are
 * filled only when ViewLoadedCommand runs, so they stay unset until the view has loaded. The
 * device, credit-handler and language services come in through the constructor.
 */
using System.Diagnostics;
using System.Windows.Input;
using System.Windows;
using System.Reflection;
using DeviceService;
using DeviceService.Devices;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Discover.Ui.Model;
using Discover.Ui.View;
using CreditHandler;
using LanguageService;
using NLog;
using DatabaseService;

namespace Discover.Ui.ViewModel
{
    public class AdminMainMenuViewModel : ViewModelBase
    {
        #region Commands
        /// <summary>
        /// Every command below is assigned once in the constructor, and the private setters keep
        /// the view from replacing them.
        /// </summary>
        public ICommand ConfigMenuCommand { get; private set; }
        public ICommand DeviceTestsCommand { get; private set; }
        public ICommand RestartCommand { get; private set; }
        public ICommand SetOutOfServiceCommand { get; private set; }
        public ICommand DBBrowserCommand { get; private set; }
        public ICommand EventViewerCommand { get; private set; }
        public ICommand ControlPanelCommand { get; private set; }
        public ICommand TaskManagerCommand { get; private set; }
        public ICommand FileExplorerCommand { get; private set; }
        public ICommand CommandPromptCommand { get; private set; }
		public ICommand LogOutCommand { get; private set; }
		public ICommand ExitCommand { get; private set; }
        public ICommand RebootTerminal { get; private set; }
        public ICommand ClearDBContentCommand { get; private set; }

        /// <summary>
        /// Bound to the view's load event; it runs Loaded, which sets up the labels and the UCB
        /// button state.
        /// </summary>
        public ICommand ViewLoadedCommand { get; private set; }

        public ICommand UCBConsoleCommand { get; private set; }
        #endregion

        #region Command Functions
        /// <summary>
        /// Runs on each view load, so the door state, labels and UCB visibility are refreshed every
        /// time the menu is shown, not just once.
        /// </summary>
        private void Loaded()
        {
            //make sure door is shut
            var doorSwitch =
                   deviceService.GetDevice<iDoorSwitch>();
            // Only a door switch that is also an iToggleSwitch can be reset this way; a door
            // switch of any other type, or no door switch at all, makes the type test fail and
            // nothing is changed.
            if (doorSwitch is iToggleSwitch)
            {
                ((iToggleSwitch)doorSwitch).IsDoorOpen = false;
            }

            // Each label is looked up by its language key in upper case, so the whole menu changes
            // when the active language changes and the view is loaded again.
            AdminMenuText = languageService.GetValueToUpper("ADMINISTRATIVE_MENU");
            ConfigurationText = languageService.GetValueToUpper("CONFIGURATION");
            DeviceTestsText = languageService.GetValueToUpper("DEVICE_TESTS");
            RestartSystemText = languageService.GetValueToUpper("RESTART_SYSTEM");
            SetOutOfServiceText = languageService.GetValueToUpper("SET_OUT_OF_SERVICE");
            FileExplorerText = languageService.GetValueToUpper("FILE_EXPLORER");
            LogoutText = languageService.GetValueToUpper("LOGOUT");
            SQLiteBrowserText = languageService.GetValueToUpper("SQLITE_DB_BROWSER");
            EventViewerText = languageService.GetValueToUpper("EVENT_VIEWER");
            ControlPanelText = languageService.GetValueToUpper("CONTROL_PANEL");
            TaskManagerText = languageService.GetValueToUpper("TASK_MANAGER");
            ExitMenuText = languageService.GetValueToUpper("EXIT_MENU");
            RebootTerminalText = languageService.GetValueToUpper("REBOOT_TERMINAL");

            // With the mock UCB in use the console button is hidden. Hidden, unlike Collapsed,
            // keeps its space in the layout, so the other buttons do not move.
            if (deviceService.GetDevice<iUCB>() is MockUCB)
            {
                UcbVisibility = Visibility.Hidden;
            }
            else
            {
                UcbVisibility = Visibility.Visible;
            }
        }

        private void Restart()
        {
            // The confirmation dialog carries a named timeout of 15000 so the receiver of
            // ShowConfirmation can drop it if nobody answers.
            var dialogTimeout = new DialogTimeoutMessage() { Name = "ConfirmationTimeout", Timeout = 15000 };
            Messenger.Default.Send(
                    new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage()
                    {
                        UserControlType = typeof(RestartConfirmationControl),
                        DialogTimeout = dialogTimeout
                    }, "ShowConfirmation"));
        }

        private void SetOutOfService()
        {
            // Out-of-service is handled by whoever listens for the "LogOut" token with an
            // OutOfServiceMessage payload; this method only raises it.
            Messenger.Default.Send(new NotificationMessage<OutOfServiceMessage>(new OutOfServiceMessage(), "LogOut"));
        }

        private void CommandPrompt()
        {
            // Unlike the other launchers this one sets CreateNoWindow to false, so the command
            // prompt opens as its own maximized console.
            var pinfo = new ProcessStartInfo { CreateNoWindow = false, WindowStyle = ProcessWindowStyle.Maximized, FileName = "cmd" };
            Process.Start(pinfo);
        }

        private void DBBrowser()
        {
            // The database argument is a relative path in quotes, so it is resolved against the
            // working directory the new process gets, which is this process's current directory
            // because no WorkingDirectory is set.
            var pinfo = new ProcessStartInfo { CreateNoWindow = true, WindowStyle = ProcessWindowStyle.Maximized, FileName = @"C:\Program Files\DB Browser for SQLite\DB Browser for SQLite.exe", Arguments = "\"Database\\DiscoverDB.sqlite\"" };
            Process.Start(pinfo);
        }

        private void EventViewer()
        {
            // eventvwr opens the Windows Event Viewer, maximized.
            var pinfo = new ProcessStartInfo { CreateNoWindow = true, WindowStyle = ProcessWindowStyle.Maximized, FileName = "eventvwr" };
            Process.Start(pinfo);
        }

        private void ControlPanel()
        {
            // control opens the Windows Control Panel, maximized.
            var pinfo = new ProcessStartInfo { CreateNoWindow = true, WindowStyle = ProcessWindowStyle.Maximized, FileName = "control" };
            Process.Start(pinfo);
        }

        private void TaskManager()
        {
            // No WindowStyle is given here, so Task Manager opens in its default window state.
            var pinfo = new ProcessStartInfo { CreateNoWindow = true, FileName = "taskmgr.exe" };
            Process.Start(pinfo);
        }

        private void FileExplorer()
        {
            // The argument "..\" opens Explorer on the folder above the current working directory,
            // not on the working directory itself.
            var pinfo = new ProcessStartInfo { CreateNoWindow = true,WindowStyle = ProcessWindowStyle.Maximized, FileName = "explorer.exe", Arguments=@"..\" };
            Process.Start(pinfo);
        }

        private void LogOut()
        {
            // shutdown.exe -l logs off the current Windows user session, which also ends this
            // application.
            var pinfo = new ProcessStartInfo { CreateNoWindow = true, FileName = "shutdown.exe", Arguments = "-l" };
            Process.Start(pinfo);
        }

        private void ViewPOG()
        {
            // The planogram dialog is sent without a DialogTimeout, so it stays open until its
            // receiver closes it.
            Messenger.Default.Send(
                    new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage()
                    {
                        UserControlType = typeof(ViewPlanogramControl)
                    },
                    "ViewPlanogram"));
        }
        private void UCBConsole()
        {
            // Sent under the "ViewUCBConsole" token with no timeout. The matching button is shown
            // only when the UCB device is not the mock one.
            Messenger.Default.Send(
                    new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage()
                    {
                        UserControlType = typeof(UcbConsoleControl)
                    },
                    "ViewUCBConsole"));
        }
        private void Exit()
        {
            // A null UserControlType with the "ExitAdminMainMenu" token tells the receiver to
            // leave the admin menu, not to open a sub-control.
            Messenger.Default.Send(
                    new NotificationMessage<AdministrativeMenuMessage>(new AdministrativeMenuMessage()
                    {
                        UserControlType = null
                    },
                    "ExitAdminMainMenu"));
        }

        /// <summary>
        /// The payment client and the card reader are checked on their own, so one call can reboot
        /// both: for example a CastlesPay client together with an IngenicoUC285 reader gets two
        /// RebootTerminal calls. If neither matches a known type, the method does nothing.
        /// </summary>
        private void TerminalReboot()
        {
            if(creditHandlerService.Client is CastlesPay)
            {
                ((CastlesPay)creditHandlerService.Client).RebootTerminal();
            }
            if (creditHandlerService.Client is Swipe)
            {
                ((Swipe)creditHandlerService.Client).RebootTerminal();
            }

            var cardReader = deviceService.GetDevice<iCardReader>();
            if(cardReader is IngenicoUC285)
            {
                ((IngenicoUC285)cardReader).RebootTerminal();
            }

        }

        private void ClearDBContent()
        {
            // The text is set on the shared DialogMessageViewModel before the dialog is requested,
            // so the DialogMessageControl shows "PROCESSING" as soon as it opens.
            SimpleIoc.Default.GetInstance<DialogMessageViewModel>().DialogMessage = languageService.GetValueToUpper("PROCESSING");

            // The processing dialog is requested first and closed with "CloseProcessing" after the
            // clear, with a timeout of 20000 attached. If ClearContent throws, the close message
            // is never sent.
            Messenger.Default.Send(
                    new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage()
                    {
                        UserControlType = typeof(DialogMessageControl),
                        DialogTimeout = new DialogTimeoutMessage() { Timeout = 20000 }
                    },
                    "Processing"));

            // The context is created just for this operation and disposed by the using block as
            // soon as ClearContent returns.
            using (var ctx = new EfDbContext())
            {
                ctx.ClearContent();
            }

            Messenger.Default.Send(
                    new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage(),
                    "CloseProcessing"));

        }

        private void OpenConfigMenu()
        {
            // The configuration sub-menu is swapped in by the receiver of "OpenConfigMenu", which
            // is given AdminConfigurationControl as the control to show.
            Messenger.Default.Send(
                    new NotificationMessage<AdministrativeMenuMessage>(new AdministrativeMenuMessage()
                    {
                        UserControlType = typeof(AdminConfigurationControl)
                    }, "OpenConfigMenu"));
        }

        private void OpenDeviceTests()
        {
            // Same pattern as OpenConfigMenu, using AdminDeviceTestsControl and the
            // "OpenDeviceTestsMenu" token.
            Messenger.Default.Send(
                    new NotificationMessage<AdministrativeMenuMessage>(new AdministrativeMenuMessage()
                    {
                        UserControlType = typeof(AdminDeviceTestsControl)
                    }, "OpenDeviceTestsMenu"));
        }
        #endregion

        #region Logging


        Logger logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Properties
        /// <summary>
        /// Set once in the constructor from the entry assembly's file version.
        /// </summary>
        public string VersionNumber
        {
            get => this._versionNumber;
            set
            {
                this._versionNumber = value;
                // The string passed to RaisePropertyChanged must match the property name exactly,
                // or bindings on the view will not update; the same holds for every setter below.
                // Each setter raises the event even when the value has not changed.
                RaisePropertyChanged("VersionNumber");
            }
        }

        public string AdminMenuText
        {
            get => this._adminMenuText;
            set
            {
                this._adminMenuText = value;
                RaisePropertyChanged("AdminMenuText");
            }
        }

        public string ConfigurationText
        {
            get => this._configurationText;
            set
            {
                this._configurationText = value;
                RaisePropertyChanged("ConfigurationText");
            }
        }

        public string DeviceTestsText
        {
            get => this._deviceTestsText;
            set
            {
                this._deviceTestsText = value;
                RaisePropertyChanged("DeviceTestsText");
            }
        }

        public string RestartSystemText
        {
            get => this._restartSystemText;
            set
            {
                this._restartSystemText = value;
                RaisePropertyChanged("RestartSystemText");
            }
        }

        public string SetOutOfServiceText
        {
            get => this._setOutOfServiceText;
            set
            {
                this._setOutOfServiceText = value;
                RaisePropertyChanged("SetOutOfServiceText");
            }
        }

        public string FileExplorerText
        {
            get => this._fileExplorerText;
            set
            {
                this._fileExplorerText = value;
                RaisePropertyChanged("FileExplorerText");
            }
        }

        public string LogoutText
        {
            get => this._logoutText;
            set
            {
                this._logoutText = value;
                RaisePropertyChanged("LogoutText");
            }
        }

        public string SQLiteBrowserText
        {
            get => this._sqliteBrowserText;
            set
            {
                this._sqliteBrowserText = value;
                RaisePropertyChanged("SQLiteBrowserText");
            }
        }

        public string EventViewerText
        {
            get => this._eventViewerText;
            set
            {
                this._eventViewerText = value;
                RaisePropertyChanged("EventViewerText");
            }
        }

        public string ControlPanelText
        {
            get => this._controlPanelText;
            set
            {
                this._controlPanelText = value;
                RaisePropertyChanged("ControlPanelText");
            }
        }

        public string TaskManagerText
        {
            get => this._taskManagerText;
            set
            {
                this._taskManagerText = value;
                RaisePropertyChanged("TaskManagerText");
            }
        }

        public string ExitMenuText
        {
            get => this._exitMenuText;
            set
            {
                this._exitMenuText = value;
                RaisePropertyChanged("ExitMenuText");
            }
        }

        public string RebootTerminalText
        {
            get => this.rebootTerminalText;
            set
            {
                this.rebootTerminalText = value;
                RaisePropertyChanged("RebootTerminalText");
            }
        }

        public ICommand ViewPOGCommand { get; private set; }

        /// <summary>
        /// Switched between Hidden and Visible by Loaded depending on whether the UCB device is a
        /// MockUCB.
        /// </summary>
        public Visibility UcbVisibility
        {
            get => this.ucbVisibility;
            set
            {
                this.ucbVisibility = value;
                RaisePropertyChanged("UcbVisibility");
            }
        }
        #endregion
        #region Constructor
        private string _versionNumber;
        private string _adminMenuText;
        private string _configurationText;
        private string _deviceTestsText;
        private string _restartSystemText;
        private string _setOutOfServiceText;
        private string _fileExplorerText;
        private string _logoutText;
        private string _sqliteBrowserText;
        private string _eventViewerText;
        private string _controlPanelText;
        private string _taskManagerText;
        private string _exitMenuText;
        private string rebootTerminalText;
        private Visibility ucbVisibility;
        private iDeviceService deviceService;
        private iLanguageService languageService;
        private iCreditHandlerService creditHandlerService;

        /// <summary>
        /// The services are stored before the commands are created, because the command actions
        /// read them later; nothing is called on them here.
        /// </summary>
        public AdminMainMenuViewModel(iDeviceService deviceService, iCreditHandlerService creditHandlerService, iLanguageService languageService)
        {
            this.deviceService = deviceService;
            this.languageService = languageService;
            this.creditHandlerService = creditHandlerService;
            

            ConfigMenuCommand = new RelayCommand(OpenConfigMenu);
            DeviceTestsCommand = new RelayCommand(OpenDeviceTests);
            RestartCommand = new RelayCommand(Restart);
            SetOutOfServiceCommand = new RelayCommand(SetOutOfService);
            DBBrowserCommand = new RelayCommand(DBBrowser);
            EventViewerCommand = new RelayCommand(EventViewer);
            ControlPanelCommand = new RelayCommand(ControlPanel);
            TaskManagerCommand = new RelayCommand(TaskManager);
            FileExplorerCommand = new RelayCommand(FileExplorer);
            CommandPromptCommand = new RelayCommand(CommandPrompt);
            LogOutCommand = new RelayCommand(LogOut);
            ExitCommand = new RelayCommand(Exit);
            RebootTerminal = new RelayCommand(TerminalReboot);
            ClearDBContentCommand = new RelayCommand(ClearDBContent);
            ViewLoadedCommand = new RelayCommand(Loaded);
            ViewPOGCommand = new RelayCommand(ViewPOG);
            UCBConsoleCommand = new RelayCommand(UCBConsole);

            VersionNumber = "Build: " + Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyFileVersionAttribute>().Version;
        }


        #endregion  
    }
}
