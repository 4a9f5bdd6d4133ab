/*
 * Acts as the main window's view model for a kiosk screen. It swaps the main content view and an
 * overlay dialog in response to session, operator-door, barcode-scanner, shopping-cart and
 * messenger events. Loaded reads configuration, applies the theme and builds the main menu, and
 * subscribes to every service event and message type; Unloaded removes the same subscriptions, so
 * the two must run in pairs. A one-second timer counts down each dialog's lifetime and broadcasts
 * a timeout message when it runs out. The screen-saver flag, the view to return to and the
 * remembered topmost preference are shared state read by several handlers, most of which marshal
 * their UI work through the application dispatcher.
 */
using CreditHandler;
using DeviceService;
using DeviceService.Devices;
using Discover.Ui.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using NLog;
using ShoppingCartService;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UCBMonitorService;

namespace Discover.Ui.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        #region private fields
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Topmost state the window currently uses. The operator and admin menus set it to false
        /// for a while and later restore it from setWindowTopmost.
        /// </summary>
        private bool windowTopmost;
        /// <summary>
        /// Topmost preference the user chose with TopmostCommand. WindowTopmost is reset to this
        /// value when the operator or admin menus are left.
        /// </summary>
        private bool setWindowTopmost;
        private UserControl currentView;
        private UserControl currentDialogView;
        private Visibility dialogVisible;
        /// <summary>
        /// Set while the screen saver view is showing. It suppresses key-down activity reports, and
        /// any detected session activity clears it again.
        /// </summary>
        private bool screenSaverEnabled = false;
        /// <summary>
        /// Ticks once per second after SetDialogTimer starts it. DialogTimer_Elapsed counts
        /// currentDialogTimeout down on each tick.
        /// </summary>
        private System.Timers.Timer dialogTimer;
        /// <summary>
        /// Full length of the current dialog in milliseconds, never below 2000. StopDialogTimer
        /// copies it back into currentDialogTimeout.
        /// </summary>
        private int dialogTimeout;
        /// <summary>
        /// Milliseconds left for the current dialog. Each timer tick subtracts 1000 from it.
        /// </summary>
        private int currentDialogTimeout = 0;
        /// <summary>
        /// Read in Loaded, with a default of 30. It is multiplied by 1000 to give the dialog
        /// timeout for stored-value and credit checkout.
        /// </summary>
        private int transactionTimeoutSeconds;
        private SessionService.iSessionService sessionService;
        private DeviceService.iDeviceService deviceService;
        private CreditHandler.iCreditHandlerService creditHandlerService;
        private ShoppingCartService.iShoppingCartService shoppingCartService;
        private UCBMonitorService.iUCBMonitorService ucbMonitorService;
        private LanguageService.iLanguageService languageService;
        private ConfigurationService.iConfigurationService configurationService;
        private DeviceService.Devices.iBarcodeScanner barcodeScanner;
        #endregion
        #region public fields
        public ICommand PreviewMouseDownCommand { get; private set; }
        public ICommand PreviewKeyDownCommand { get; private set; }
        public ICommand ManualBarcodeCommand { get; private set; }
        public ICommand ExitCommand { get; private set; }
        public ICommand OpMenuCommand { get; private set; }
        public ICommand TopmostCommand { get; private set; }
        public ICommand OutOfServiceCommand { get; private set; }
        public ICommand ResetCommand { get; private set; }
        public ICommand StartScreenSaverCommand { get; private set; }
        public ICommand ViewLoadedCommand { get; private set; }
        public ICommand ViewUnloadedCommand { get; private set; }
        public ICommand EnterCommand { get; private set; }

        public bool WindowTopmost
        {
            get
            {
                return windowTopmost;
            }

            set
            {
                windowTopmost = value;
                RaisePropertyChanged("WindowTopmost");
            }
        }

        public bool SetWindowTopmost
        {
            get
            {
                return setWindowTopmost;
            }

            set
            {
                setWindowTopmost = value;
                RaisePropertyChanged("SetWindowTopmost");
            }
        }

        public UserControl CurrentView
        {
            get
            {
                return currentView;
            }

            set
            {
                // Only a different reference replaces the view and raises the change. Setting the
                // same instance again does not notify the UI.
                if (value != currentView)
                {
                    currentView = value;
                    RaisePropertyChanged("CurrentView");
                }
            }
        }
        
        public UserControl CurrentDialogView
        {
            get { return currentDialogView; }
            set
            {
                if (value != currentDialogView)
                {
                    currentDialogView = value;
                    RaisePropertyChanged("CurrentDialogView");
                }
            }
        }

        public Visibility DialogVisible
        {
            get { return dialogVisible; }
            set
            {
                dialogVisible = value;
                RaisePropertyChanged("DialogVisible");
            }
        }
        #endregion

        #region private properties
        /// <summary>
        /// Built by ApplyTheme after the theme dictionaries are in place. Going back to the main
        /// menu switches to this type, and SwitchView makes a fresh instance of it.
        /// </summary>
        private UserControl CurrentMainMenu { get; set; }
        /// <summary>
        /// View type to restore when the screen saver ends. StartScreenSaver stores the main menu
        /// instead when the operator menu was showing.
        /// </summary>
        private UserControl PrevCurrentView { get; set; }
        /// <summary>
        /// Points at the application-wide merged dictionaries, so ApplyTheme changes resources for
        /// the whole app, not just this view model.
        /// </summary>
        private Collection<ResourceDictionary> dictionaries { get; set; }
        #endregion
        /// <summary>
        /// Only stores the services and wires up commands. No events are subscribed here, and the
        /// dialog timer is created but not started or hooked up until Loaded, so nothing reaches
        /// the handlers before the view loads.
        /// </summary>
        public MainViewModel(SessionService.iSessionService sessionService, DeviceService.iDeviceService deviceService,
            CreditHandler.iCreditHandlerService creditHandlerService,
            ShoppingCartService.iShoppingCartService shoppingCartService, UCBMonitorService.iUCBMonitorService ucbMonitorService,
            LanguageService.iLanguageService languageService, 
            ConfigurationService.iConfigurationService configurationService)
        {
            this.sessionService = sessionService;
            this.deviceService = deviceService;
            this.creditHandlerService = creditHandlerService;
            this.shoppingCartService = shoppingCartService;
            this.ucbMonitorService = ucbMonitorService;
            this.languageService = languageService;
            this.configurationService = configurationService;
            // Setup Command methods
            PreviewMouseDownCommand = new RelayCommand(OnPreviewMouseDown);
            PreviewKeyDownCommand = new RelayCommand(OnPreviewKeyDown);
            ExitCommand = new RelayCommand(OnExit);
            OpMenuCommand = new RelayCommand(OnToggleOpMenu);
            TopmostCommand = new RelayCommand(OnToggleWindowTopmost);
            ResetCommand = new RelayCommand(OnReset);
            EnterCommand = new RelayCommand(Enter);
            StartScreenSaverCommand = new RelayCommand(StartScreenSaver);
            ViewLoadedCommand = new RelayCommand(Loaded);
            ViewUnloadedCommand = new RelayCommand(Unloaded);
            ManualBarcodeCommand = new RelayCommand(ManualBarcode);
            // Setup Dictionaries for Language and Theme
            dictionaries = Application.Current.Resources.MergedDictionaries;
            // Setup Dialog Timer to automatically close dialogues after the timeout
            dialogTimer = new System.Timers.Timer(1000);
            // The dialog overlay starts hidden. ShowDialog and CloseDialog toggle it together with
            // CurrentDialogView.
            DialogVisible = Visibility.Collapsed;
        }

        /// <summary>
        /// Runs when the view loads. The theme has to be applied before CurrentView is assigned,
        /// because ApplyTheme is what creates CurrentMainMenu. CurrentView becomes non-null here,
        /// and SwitchView and the event handlers rely on that. If Loaded runs twice without
        /// Unloaded in between, each handler is subscribed twice, since C# events keep duplicate
        /// handlers.
        /// </summary>
        private void Loaded()
        {
            // Get Transaction Timeout from configuration service and apply theme
            transactionTimeoutSeconds = configurationService.GetValue(ConfigurationService.SettingNames.CREDITHANDLER_TRANSACTIONTIMEOUTSECONDS, 30);
            Application.Current.Dispatcher.Invoke(() => ApplyTheme(configurationService.GetValue<ConfigurationService.themeTypes>(ConfigurationService.SettingNames.THEME, ConfigurationService.themeTypes.Default)));
            // Register ViewModel with Session Service
            PrevCurrentView = CurrentView = CurrentMainMenu;
            dialogTimer.Elapsed += DialogTimer_Elapsed;
            sessionService.SessionTimeout += SessionService_SessionTimeout;
            sessionService.SessionActivityDetected += SessionService_SessionActivityDetected;
            sessionService.SessionIdleTimeout += SessionService_SessionIdleTimeout;
            // Handle UCB events
            ucbMonitorService.DoorOpened += UCBMonitorService_DoorOpened;
            ucbMonitorService.DoorClosed += UCBMonitorService_DoorClosed;
            // Barcode Scanner Initialise
            barcodeScanner = deviceService.GetDevice<iBarcodeScanner>();
            barcodeScanner.BarcodeScanned += Bcs_BarcodeScanned;
            shoppingCartService.ShoppingCartMaxAmountExceeded += ShoppingCartService_ShoppingCartMaxAmountExceeded;
            shoppingCartService.ShoppingCartMaxQuantityExceeded += ShoppingCartService_ShoppingCartMaxQuantityExceeded;
            // Register ViewModel to listen to Messenger
            MessengerInstance.Register<NotificationMessage<DialogWindowMessage>>(this, OnSwitchDialogMessage);
            MessengerInstance.Register<NotificationMessage<AdministrativeMenuMessage>>(this, OnToggleAdminMenu);
            MessengerInstance.Register<NotificationMessage<OutOfServiceMessage>>(this, OnToggleOutOfService);
            MessengerInstance.Register<NotificationMessage<OperatorMenuMessage>>(this, OnToggleOpMenu);

            // Restores a lock saved by OnToggleOutOfService, which writes this setting as true. A
            // restart therefore comes back in out-of-service mode, with the session stopped and
            // the out-of-service view showing.
            if (configurationService.GetValue(ConfigurationService.SettingNames.OUTOFSERVICELOCKENABLED, false))
            {
                sessionService.ActivityAlert("OutOfService", "");
                sessionService.Stop();
                Application.Current.Dispatcher.Invoke(() => SwitchView(typeof(View.OutOfServiceControl)));
            }
        }

        /// <summary>
        /// Handle dispose of event handlers and watlists.
        /// </summary>
        private void Unloaded()
        {
            // Un-Register
            sessionService.SessionTimeout -= SessionService_SessionTimeout;
            // Each removal mirrors a subscription made in Loaded.
            sessionService.SessionActivityDetected -= SessionService_SessionActivityDetected;
            sessionService.SessionIdleTimeout -= SessionService_SessionIdleTimeout;
            dialogTimer.Elapsed -= DialogTimer_Elapsed;
            // Handle UCB events
            ucbMonitorService.DoorOpened -= UCBMonitorService_DoorOpened;
            ucbMonitorService.DoorClosed -= UCBMonitorService_DoorClosed;
            // Uses the scanner instance Loaded fetched from the device service, so this expects
            // Loaded to have run first.
            barcodeScanner.BarcodeScanned -= Bcs_BarcodeScanned;
            // Shopping Cart Events
            shoppingCartService.ShoppingCartMaxAmountExceeded -= ShoppingCartService_ShoppingCartMaxAmountExceeded;
            shoppingCartService.ShoppingCartMaxQuantityExceeded -= ShoppingCartService_ShoppingCartMaxQuantityExceeded;
            // Unregister ViewModel to listen to Messenger
            MessengerInstance.Unregister<NotificationMessage<DialogWindowMessage>>(this, OnSwitchDialogMessage);
            MessengerInstance.Unregister<NotificationMessage<AdministrativeMenuMessage>>(this, OnToggleAdminMenu);
            MessengerInstance.Unregister<NotificationMessage<OutOfServiceMessage>>(this, OnToggleOutOfService);
            MessengerInstance.Unregister<NotificationMessage<OperatorMenuMessage>>(this, OnToggleOpMenu);
        }

        /// <summary>
        /// Shows a localized message that auto-closes after 4 seconds. The configured limit is
        /// formatted as currency for the current culture; for example, a limit of 50 is shown as
        /// "$50.00" under en-US. If the setting is missing, the limit defaults to 0.
        /// </summary>
        private void ShoppingCartService_ShoppingCartMaxAmountExceeded(object sender, string e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                var dialogViewModel = SimpleIoc.Default.GetInstance<DialogMessageViewModel>();
                var maxAmount = configurationService.GetValue(ConfigurationService.SettingNames.SHOPPINGCART_MAXAMOUNT, 0M);
                dialogViewModel.DialogMessage = string.Format(languageService.GetValueToUpper("SHOPPINGCART_MAX_AMOUNT_EXCEEDED"), maxAmount.ToString("c"));
                // Sets ReturnType to null for this informational dialog.
                dialogViewModel.ReturnType = null;
                SetDialogTimer(new Model.DialogTimeoutMessage { Timeout = 4000 });
                SwitchDialog(typeof(View.DialogMessageControl));
            });
        }

        /// <summary>
        /// Same flow as the amount handler, but the configured quantity limit (default 0) is
        /// inserted into the localized message without currency formatting.
        /// </summary>
        private void ShoppingCartService_ShoppingCartMaxQuantityExceeded(object sender, string e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                var dialogViewModel = SimpleIoc.Default.GetInstance<DialogMessageViewModel>();
                dialogViewModel.DialogMessage = string.Format(languageService.GetValueToUpper("SHOPPINGCART_MAX_QUANTITY_EXCEEDED"), configurationService.GetValue(ConfigurationService.SettingNames.SHOPPINGCART_MAXQUANTITY, 0));
                dialogViewModel.ReturnType = null;
                SetDialogTimer(new Model.DialogTimeoutMessage { Timeout = 4000 });
                SwitchDialog(typeof(View.DialogMessageControl));
            });
        }

        /// <summary>
        /// The session service reports idleness, and the screen saver replaces the current view.
        /// </summary>
        private void SessionService_SessionIdleTimeout(object sender, EventArgs e)
        {
            StartScreenSaver();
        }

        /// <summary>
        /// Key presses are reported as activity only while the screen saver is off. Mouse presses,
        /// below, are reported in every state.
        /// </summary>
        private void OnPreviewKeyDown()
        {
            if (!screenSaverEnabled)
            {
                logger.Info("Key Down event detected");
                sessionService.ActivityDetected(this, "KeyDown");
            }
        }

        private void OnPreviewMouseDown()
        {
            logger.Info("Mouse Down event detected, disable screen saver");
            sessionService.ActivityDetected(this, "MouseDown");
        }

        private void OnToggleWindowTopmost()
        {
            // Flips the stored preference and applies it straight away to the window's current
            // topmost state.
            WindowTopmost = SetWindowTopmost = (!SetWindowTopmost);
        }

        /// <summary>
        /// Rebuilds the merged dictionaries from scratch. The Default theme is always added first,
        /// and a named theme is layered on top so its keys override the default ones, as WPF gives
        /// later merged dictionaries priority. The Default case and unknown values keep only the
        /// base theme. The main menu is created only after the dictionaries are loaded.
        /// </summary>
        private void ApplyTheme(ConfigurationService.themeTypes theme)
        {
            // Load Themes and languages
            try
            {
                dictionaries.Clear();
                dictionaries.Add(new ResourceDictionary() { Source = new Uri("Themes/Default.Theme.xaml", UriKind.Relative) });
                switch (theme)
                {
                    case ConfigurationService.themeTypes.Default:
                        break;
                    case ConfigurationService.themeTypes.SolroVio:
                        dictionaries.Add(Application.LoadComponent(new Uri("Themes/SolroVio.Theme.xaml", UriKind.Relative)) as ResourceDictionary);
                        break;
                    case ConfigurationService.themeTypes.CybeNor:
                        dictionaries.Add(Application.LoadComponent(new Uri("Themes/CybeNor.Theme.xaml", UriKind.Relative)) as ResourceDictionary);
                        break;
                    case ConfigurationService.themeTypes.GarroVik:
                        dictionaries.Add(Application.LoadComponent(new Uri("Themes/GarroVik.Theme.xaml", UriKind.Relative)) as ResourceDictionary);
                        break;
                    case ConfigurationService.themeTypes.TalveNo:
                        dictionaries.Add(Application.LoadComponent(new Uri("Themes/TalveNo.Theme.xaml", UriKind.Relative)) as ResourceDictionary);
                        break;
                    case ConfigurationService.themeTypes.Renmevik:
                        dictionaries.Add(Application.LoadComponent(new Uri("Themes/Renmevik.Theme.xaml", UriKind.Relative)) as ResourceDictionary);
                        break;
                    case ConfigurationService.themeTypes.Garberex:
                        dictionaries.Add(Application.LoadComponent(new Uri("Themes/Garberex.Theme.xaml", UriKind.Relative)) as ResourceDictionary);
                        break;
                    case ConfigurationService.themeTypes.Brisavan:
                        dictionaries.Add(Application.LoadComponent(new Uri("Themes/Brisavan.Theme.xaml", UriKind.Relative)) as ResourceDictionary);
                        break;
                    case ConfigurationService.themeTypes.FenraRex:
                        dictionaries.Add(Application.LoadComponent(new Uri("Themes/FenraRex.Theme.xaml", UriKind.Relative)) as ResourceDictionary);
                        break;
                    case ConfigurationService.themeTypes.CYRABEX:
                        dictionaries.Add(Application.LoadComponent(new Uri("Themes/CYRABEX.Theme.xaml", UriKind.Relative)) as ResourceDictionary);
                        break;
                    default:
                        // An enum value with no matching case falls through to here and keeps only
                        // the base theme added above.
                        logger.Error(string.Format("Unknown theme type {0} entered - setting to Default", theme));
                        break;
                }
                // Building a new MainMenuControl on each call means every theme application yields
                // a fresh main menu instance.
                CurrentMainMenu = new View.MainMenuControl();
            }
            catch (Exception ex)
            {
                // If any load fails, a main menu is still created and shown so the screen is never
                // left without a view. The dictionaries may be left partly filled.
                logger.Error(ex, "MainViewModel - Load Theme - An unhandled exception has occurred - setting to default");                
                CurrentMainMenu = new View.MainMenuControl();
                CurrentView = CurrentMainMenu;
            }
        }

        /// <summary>
        /// Any activity first ends the screen saver. The activity string is then checked against
        /// several independent ifs, so more than one branch could run. GetInfo and Checkout need an
        /// exact match, while the invalid-barcode and temperature-lock checks use Contains, so
        /// those strings may carry extra text.
        /// </summary>
        private void SessionService_SessionActivityDetected(object sender, string e)
        {
            if (screenSaverEnabled)
            {
                ExitFromScreenSaver();
            }
            if (e == "StoredValueActivity - GetInfo")
            {
                // Shows the stored-value processing dialog with a 5-second auto-close.
                Application.Current.Dispatcher.Invoke(() => { SetDialogTimer(new Model.DialogTimeoutMessage { Timeout = 5000 }); SwitchDialog(typeof(View.StoredValueManageProcessingControl)); });
            }
            if (e.Contains("Invalid Barcode Scanned"))
            {
                // Plays a warning sound and shows a localized invalid-barcode message for 2
                // seconds, the shortest time SetDialogTimer allows.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ((App)Application.Current).MediaPlayer.Open(new Uri("Sounds/InvalidBarcode.wav", UriKind.Relative));
                    ((App)Application.Current).MediaPlayer.Play();
                    SimpleIoc.Default.GetInstance<DialogMessageViewModel>().DialogMessage = languageService.GetValueToUpper("INVALID_BARCODE_MESSAGE");
                    SetDialogTimer(new Model.DialogTimeoutMessage { Timeout = 2000 });
                    SwitchDialog(typeof(Discover.Ui.View.DialogMessageControl));
                });
            }
            if (e == "Checkout")
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Picks the checkout dialog. A device-driven client gets the device dialog
                    // with no timeout, which makes OnSwitchDialogMessage stop the timer.
                    // Stored-value and credit transactions get transactionTimeoutSeconds times
                    // 1000; for example, 30 seconds gives 30000 ms. The message goes through the
                    // messenger to this class's own OnSwitchDialogMessage.
                    var checkoutActivity = sessionService.GetActivity<Discover.Ui.Activities.iCheckoutActivity>(true);
                    if(creditHandlerService.Client.DeviceDriven())
                        MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage { UserControlType = typeof(Discover.Ui.View.CheckoutProcessingDeviceControl) }, "CheckoutProcessingDevice"));
                    else if (checkoutActivity.Transaction.IsStoredValue())
                        MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage { UserControlType = typeof(Discover.Ui.View.CheckoutProcessingStoredValueControl), DialogTimeout = new DialogTimeoutMessage { Timeout = transactionTimeoutSeconds * 1000 } }, "CheckoutProcessingStoredValue"));
                    else
                        MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage { UserControlType = typeof(Discover.Ui.View.CheckoutProcessingCreditControl), DialogTimeout = new DialogTimeoutMessage { Timeout = transactionTimeoutSeconds * 1000 } }, "CheckoutProcessingCredit"));
                });
            }
            // Handle temperature lockout
            if(e.Contains("ProductTempLocked"))
            {
                // Uses the same warning sound and 2-second dialog as an invalid barcode, but with
                // the temperature-lockout text.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ((App)Application.Current).MediaPlayer.Open(new Uri("Sounds/InvalidBarcode.wav", UriKind.Relative));
                    ((App)Application.Current).MediaPlayer.Play();
                    SimpleIoc.Default.GetInstance<DialogMessageViewModel>().DialogMessage = languageService.GetValueToUpper("TEMPERATURE_LOCKOUT_ERROR");
                    SetDialogTimer(new Model.DialogTimeoutMessage { Timeout = 2000 });
                    SwitchDialog(typeof(Discover.Ui.View.DialogMessageControl));
                });
            }
        }

        /// <summary>
        /// Runs when the session service ends the session. Any open dialog is closed and its
        /// countdown stopped, on the UI thread.
        /// </summary>
        private void SessionService_SessionTimeout(object sender, EventArgs e)
        {
            // When an end sessin message is received from the client close all open dialogues.
            logger.Info("Session Service Timeout - Closing Dialogues, Starting Screen Saver Timer");
            Application.Current.Dispatcher.Invoke(() =>
            {
                StopDialogTimer();
                CloseDialog();
            });
        }   

        /// <summary>
        /// Builds a new instance of the requested view type only when the current view is of a
        /// different type, so switching to the type already showing keeps the existing instance.
        /// The method expects currentView to be set, which Loaded ensures.
        /// </summary>
        private void SwitchView(object obj)
        {            
            if (currentView.GetType() != (Type)obj)
            {
                CurrentView = (UserControl)Activator.CreateInstance((Type)obj);
            }
        }

        /// <summary>
        /// The countdown is started only when the message carries both a control type and a
        /// timeout. Any other message stops the running countdown. A null control type then makes
        /// SwitchDialog close the dialog.
        /// </summary>
        private void OnSwitchDialogMessage(NotificationMessage<DialogWindowMessage> dialogueMessage)
        {
            if (dialogueMessage.Content.UserControlType != null && dialogueMessage.Content.DialogTimeout != null)
            {
                var timeout = dialogueMessage.Content.DialogTimeout;
                logger.Info(string.Format("OnSwitchDialogueMessage - {0} Timeout: {1}", dialogueMessage.Content.UserControlType?.Name ?? "null", timeout.Timeout));
                SetDialogTimer(timeout);
            }
            else
            {
                logger.Info(string.Format("OnSwitchDialogueMessage - {0} Timeout: No", dialogueMessage.Content.UserControlType?.Name ?? "null"));
                StopDialogTimer();
            }
            SwitchDialog(dialogueMessage.Content.UserControlType);
        }

        /// <summary>
        /// A null type with a dialog open closes it, and a null type with none open does nothing. A
        /// type that is already showing keeps its instance. Any other type replaces the dialog with
        /// a new instance and makes the overlay visible.
        /// </summary>
        public void SwitchDialog(Type userControl)
        {
            if (CurrentDialogView != null && userControl == null ) //Close Dialogue
            {
                CloseDialog();
                return;
            }
            if ( userControl != null)
            {
                if(CurrentDialogView == null || CurrentDialogView.GetType() != userControl)
                {
                    CurrentDialogView = (UserControl)Activator.CreateInstance(userControl);
                    ShowDialog();
                }                
            }            
        }
        
        private void ShowDialog()
        {
            if (CurrentDialogView != null)
            {
                DialogVisible = Visibility.Visible;
            }
        }

        private void CloseDialog()
        {
            // Runs through the dispatcher because it is called both from UI commands and from
            // service event handlers.
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {                
                DialogVisible = Visibility.Collapsed;
                CurrentDialogView = null;
                StopDialogTimer();
            }));
        }

        /// <summary>
        /// Always restarts the countdown from full length. Values under 2000 are raised to 2000;
        /// for example, 1500 ms becomes 2000, while 4000 stays 4000.
        /// </summary>
        private void SetDialogTimer(DialogTimeoutMessage timeout)
        {
            StopDialogTimer();
            if (timeout.Timeout < 2000)
            {
                dialogTimeout = 2000;
            }
            else
            {
                dialogTimeout = timeout.Timeout;
            }
            logger.Info(string.Format("MainViewModel - SetDialogTimer {0}", dialogTimeout));
            currentDialogTimeout = dialogTimeout;
            dialogTimer.Start();
        }
        
        private void StopDialogTimer()
        {
            if (dialogTimer.Enabled)
            {
                logger.Info(string.Format("Main StopDialogueTimer - Current dialog {0}/{1} ms remaining", currentDialogTimeout, dialogTimeout ));
                dialogTimer.Stop();
                currentDialogTimeout = dialogTimeout;
            }
        }
        
        /// <summary>
        /// Raised on a thread-pool thread, because System.Timers.Timer has no synchronizing object
        /// set here. The dialog is not closed here; the timeout message leaves that to its
        /// recipients. For example, 4000 ms ticks 3000, 2000, 1000, 0 and fires on the fourth tick,
        /// and 2500 ms ticks 1500, 500 and fires after about 2 seconds.
        /// </summary>
        private void DialogTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Subtracts one tick's worth of milliseconds. The check below fires once less than a
            // full tick remains.
            currentDialogTimeout -= 1000;
            if (currentDialogTimeout < 1000)
            {
                logger.Info("MainViewModel - DialogueTimerElapsed - Sending TimeoutMessage");
                StopDialogTimer();
                MessengerInstance.Send(new NotificationMessage<DialogTimeoutMessage>(new DialogTimeoutMessage(), "DialogueTimedOut"));
            }
        }

        /// <summary>
        /// Opens the manual-barcode dialog unless it is already showing. The dialog timer is left
        /// as it is.
        /// </summary>
        private void ManualBarcode()
        {
            if (CurrentDialogView == null || CurrentDialogView.GetType() != typeof(View.ManualBarcodeControl))
            {
                Application.Current.Dispatcher.Invoke(() => SwitchDialog(typeof(View.ManualBarcodeControl)));
            }
        }

        /// <summary>
        /// Closes any dialog and records where to return. The operator menu is never recorded as
        /// the return view, so leaving the screen saver goes to the main menu instead. Calling this
        /// again while the screen saver is already showing changes nothing but the flag.
        /// </summary>
        private void StartScreenSaver()
        {
            CloseDialog();
            screenSaverEnabled = true;
            if (CurrentView.GetType() != typeof(View.ScreenSaverControl))
            {
                if (currentView.GetType() == typeof(View.OperatorMenuControl))
                {
                    PrevCurrentView = CurrentMainMenu;
                }
                else
                {
                    PrevCurrentView = CurrentView;
                }
                Application.Current.Dispatcher.Invoke(() => SwitchView(typeof(View.ScreenSaverControl)));
            }
        }

        /// <summary>
        /// SwitchView creates a new instance of the saved view's type, not the saved instance.
        /// State held in that earlier view instance is not kept.
        /// </summary>
        private void ExitFromScreenSaver()
        {
            screenSaverEnabled = false;
            Application.Current.Dispatcher.Invoke(() => SwitchView(PrevCurrentView.GetType()));
        }

        private void OnExit()
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Ends the session's activities and then removes any dialog from the screen.
        /// </summary>
        private void OnReset()
        {
            // Stops all the session activities that are currently active.
            sessionService.ResetActivities();
            CloseDialog();
        }

        /// <summary>
        /// This event is raised when the UCB Service detects the operator door has been opened.
        /// </summary>
        private void UCBMonitorService_DoorOpened(object sender, EventArgs e)
        {
            // Switch to the Operator Menu View
            if (CurrentView as View.OperatorMenuControl == null)
            {
                Application.Current.Dispatcher.Invoke(() => SwitchView(typeof(View.OperatorMenuControl)));
            }
        }

        /// <summary>
        /// This event is raised when the UCB Service detects the operator has closed the operator door.
        /// </summary>
        private void UCBMonitorService_DoorClosed(object sender, EventArgs e)
        {
            // Switch back to the original MainMenuControl View
            if (CurrentView as View.OperatorMenuControl != null)
            {
                Application.Current.Dispatcher.Invoke(() => SwitchView(CurrentMainMenu.GetType()));
            }
        }

        /// <summary>
        /// Only plays feedback, and only when the setting allows it (default true). The barcode
        /// itself is not processed here.
        /// </summary>
        private void Bcs_BarcodeScanned(object sender, string e)
        {
            var playSound = configurationService.GetValue(ConfigurationService.SettingNames.DEVICES_BARCODESCANNERPLAYSOUND, true);
            if (playSound)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ((App)Application.Current).MediaPlayer.Open(new Uri("Sounds/Barcode.wav", UriKind.Relative));
                    ((App)Application.Current).MediaPlayer.Play();
                });
            }
        }

        /// <summary>
        /// The message content is ignored; the message only triggers the same toggle as the OpMenu
        /// command.
        /// </summary>
        private void OnToggleOpMenu(NotificationMessage<OperatorMenuMessage> msg)
        {
            OnToggleOpMenu();
        }
        
        /// <summary>
        /// Session activities are reset in both directions. Leaving the menu restores the topmost
        /// preference. Entering it closes any dialog, requests the operator menu activity and turns
        /// topmost off so the window can be left from.
        /// </summary>
        private void OnToggleOpMenu()
        {
            // If the current view is the OpMenu View then switch to the CurrentMainMenu View
            // otherwise switch to the OpMenu View.
            sessionService.ResetActivities();
            if (CurrentView as View.OperatorMenuControl != null)
            {
                SwitchView(CurrentMainMenu.GetType());
                WindowTopmost = SetWindowTopmost;
            }
            else
            {
                CloseDialog();
                sessionService.GetActivity<Discover.Ui.Activities.iOperatorMenuActivity>(true);
                SwitchView(typeof(View.OperatorMenuControl));
                WindowTopmost = false;
            }
        }

        /// <summary>
        /// This handler handles the OpMenuCommand passed in the notification message.
        /// </summary>
        private void OnToggleAdminMenu(NotificationMessage<AdministrativeMenuMessage> obj)
        {
            shoppingCartService.EmptyCart();
            CloseDialog();
            
            if (obj.Content.UserControlType != null)
            {
                if (obj.Content.UserControlType == typeof(Discover.Ui.View.AdminMainMenuControl) && CurrentView.GetType() != typeof(Discover.Ui.View.AdminMainMenuControl))
                {
                    sessionService.ActivityAlert("AdminMenuOpened", "");
                }

                if (obj.Content.UserControlType == typeof(Discover.Ui.View.AdminMainMenuControl))
                {
                    // On the admin main menu, only the ExitAdminMainMenu notification restores the
                    // topmost preference. Any other notification turns topmost off.
                    if (obj.Notification == "ExitAdminMainMenu")
                    {
                        WindowTopmost = setWindowTopmost;
                    }
                    else
                    {
                        WindowTopmost = false;
                    }
                }
                else
                {
                    WindowTopmost = setWindowTopmost;
                }

                // Switch View if we need to.
                if (CurrentView.GetType() != obj.Content.UserControlType)
                {
                    SwitchView(obj.Content.UserControlType);
                }
            }
            else
            {
                SwitchView(CurrentMainMenu.GetType());
            }            
        }

        /// <summary>
        /// The alert, session stop and saved lock happen only when first entering out-of-service,
        /// so repeated messages do not raise them again. The saved setting is what Loaded checks to
        /// restore the lock on the next start.
        /// </summary>
        private void OnToggleOutOfService(NotificationMessage<OutOfServiceMessage> obj)
        {
            if (CurrentView.GetType() != typeof(View.OutOfServiceControl))
            {
                sessionService.ActivityAlert("OutOfService", "");
                sessionService.Stop();
                configurationService.SaveToDB(ConfigurationService.SettingNames.OUTOFSERVICELOCKENABLED, "true", true, false);
            }
            Application.Current.Dispatcher.Invoke(() => SwitchView(typeof(View.OutOfServiceControl)));
        }

        /// <summary>
        /// The Enter key submits whichever receipt dialog is open, email or SMS. With any other
        /// dialog, or none, it does nothing.
        /// </summary>
        private void Enter()
        {
            if (CurrentDialogView as View.ReceiptEmailControl != null)
            {
                var vm = SimpleIoc.Default.GetInstance<ReceiptEmailViewModel>();
                vm.SubmitEmail(vm.CustomerEmail);
                return;
            }
            if (CurrentDialogView as View.ReceiptSMSControl != null)
            {
                var vm = SimpleIoc.Default.GetInstance<ReceiptSMSViewModel>();
                vm.SubmitSMS();
                return;
            }
        }
    }
}
