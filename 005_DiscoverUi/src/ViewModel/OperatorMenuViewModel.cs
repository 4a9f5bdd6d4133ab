/*
 * Supplies the operator menu with kiosk status and the actions opened from it. On load it reads
 * the kiosk name, formats the middleware's last heartbeat and product-update times, copies the
 * vending-board display, subscribes to its changes and builds the temperature lines. The
 * planogram, board console and admin login are opened as dialogs by messenger tokens. The admin
 * login first resets flags on the container's shared LogInViewModel. Unload removes the display
 * handler that load added.
 */
using ConfigurationService;
using CreditHandler;
using DeviceService;
using Discover.Ui.Model;
using Discover.Ui.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using MiddlewareService;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TemperatureMonitorService;
using UCBMonitorService;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// Operator menu shown while the door is open: kiosk state (name, last middleware contact,
    /// vending-board display, temperatures), the planogram and board console, and the admin login.
    /// </summary>
    public class OperatorMenuViewModel : ViewModelBase
    {
        private iDeviceService deviceService;
        private iMiddlewareService middlewareService;
        private iCreditHandlerService creditHandlerService;
        private iConfigurationService configurationService;
        private iLanguageService languageService;
        private iUCBMonitorService ucbMonitorService;
        private iTemperatureMonitorService temperatureMonitorService;
        private string kioskName;
        private string statusText;
        private string ucbDisplay;
        /// <summary>
        /// One formatted line per sensor. The list is replaced on each refresh, never edited in
        /// place.
        /// </summary>
        private List<string> temperatures;

        public ICommand ViewPlanogramCommand { get; private set; }
        public ICommand UcbConsoleCommand { get; private set; }
        public ICommand AdminMenuCommand { get; private set; }
        public ICommand RefreshTemperaturesCommand { get; private set; }
        public ICommand ViewLoadedCommand { get; private set; }
        public ICommand ViewUnloadedCommand { get; private set; }

        public string KioskName
        {
            get { return kioskName; }
            set { kioskName = value; RaisePropertyChanged(nameof(KioskName)); }
        }

        public string StatusText
        {
            get { return statusText; }
            set { statusText = value; RaisePropertyChanged(nameof(StatusText)); }
        }

        public string UcbDisplay
        {
            get { return ucbDisplay; }
            set { ucbDisplay = value; RaisePropertyChanged(nameof(UcbDisplay)); }
        }

        public List<string> Temperatures
        {
            get { return temperatures; }
            set { temperatures = value; RaisePropertyChanged(nameof(Temperatures)); }
        }

        public OperatorMenuViewModel(iDeviceService deviceService, iMiddlewareService middlewareService, iCreditHandlerService creditHandlerService,
            iConfigurationService configurationService, iLanguageService languageService, iUCBMonitorService ucbMonitorService, iTemperatureMonitorService temperatureMonitorService)
        {
            this.deviceService = deviceService;
            this.middlewareService = middlewareService;
            this.creditHandlerService = creditHandlerService;
            this.configurationService = configurationService;
            this.languageService = languageService;
            this.ucbMonitorService = ucbMonitorService;
            this.temperatureMonitorService = temperatureMonitorService;
            // These two commands differ only in the control type and token they pass to
            // ShowDialog; neither sets a dialog timeout.
            ViewPlanogramCommand = new RelayCommand(() => ShowDialog(typeof(ViewPlanogramControl), "ViewPlanogram"));
            UcbConsoleCommand = new RelayCommand(() => ShowDialog(typeof(UcbConsoleControl), "ViewUCBConsole"));
            AdminMenuCommand = new RelayCommand(AdminMenu);
            RefreshTemperaturesCommand = new RelayCommand(RefreshTemperatures);
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
            ViewUnloadedCommand = new RelayCommand(ViewUnloaded);
        }

        private void ViewLoaded()
        {
            KioskName = configurationService.GetValue(SettingNames.NAME);
            // Computed once per load, so the times stay as they were when the menu opened. The ??
            // fallbacks supply English labels when the language service returns null, and "g"
            // prints each time as short date plus short time.
            StatusText = string.Format("{0}: {1:g}   {2}: {3:g}", languageService.GetValueToUpper("LAST_HEARTBEAT") ?? "LAST HEARTBEAT", middlewareService.LastHeartbeat,
                languageService.GetValueToUpper("LAST_PRODUCT_UPDATE") ?? "LAST PRODUCT UPDATE", middlewareService.LastProductUpdate);
            // The current display is copied before subscribing, so the field shows a value even if
            // the board display never changes while the menu is open.
            UcbDisplay = ucbMonitorService.Display;
            ucbMonitorService.DisplayChanged += UcbMonitorService_DisplayChanged;
            RefreshTemperatures();
        }

        private void ViewUnloaded()
        {
            // Removes the handler added on load; without this each reopening would add another
            // handler.
            ucbMonitorService.DisplayChanged -= UcbMonitorService_DisplayChanged;
        }

        private void UcbMonitorService_DisplayChanged(object sender, string display)
        {
            // Sets UcbDisplay through the UI dispatcher, so the bound text changes on the UI
            // thread whatever thread raised DisplayChanged.
            Application.Current.Dispatcher.Invoke(() => UcbDisplay = display);
        }

        /// <summary>
        /// One line per sensor; a sensor without a reading shows "--".
        /// </summary>
        private void RefreshTemperatures()
        {
            // Formats each key and nullable reading. Sensor 1 at 38.46 gives "SENSOR 1: 38.5°F"
            // (one decimal), and sensor 2 with no reading gives "SENSOR 2: --". Also bound to
            // RefreshTemperaturesCommand, so the operator can re-read without reloading.
            Temperatures = temperatureMonitorService.GetTemperatures()
                .Select(x => string.Format("{0} {1}: {2}", languageService.GetValueToUpper("SENSOR") ?? "SENSOR", x.Key, x.Value.HasValue ? string.Format("{0:0.0}°F", x.Value) : "--")).ToList();
        }

        /// <summary>
        /// The login dialog with both flags clear checks the admin password and opens the admin menu.
        /// </summary>
        private void AdminMenu()
        {
            // The LogInViewModel is the container's shared instance. Both flags are reset before
            // the dialog opens, so a value left by an earlier login cannot send this one down
            // another path.
            var logIn = SimpleIoc.Default.GetInstance<LogInViewModel>();
            logIn.OperatorMenuLogin = false;
            logIn.OperatorAgeRestrictionLogin = false;
            // Sent with the "AdminMenuLogin" token and a DialogTimeoutMessage (Timeout 20000),
            // which the planogram and console dialogs do not carry.
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage
            {
                UserControlType = typeof(LogInControl),
                DialogTimeout = new DialogTimeoutMessage { Name = "AdminMenuLogin", Timeout = 20000 }
            }, "AdminMenuLogin"));
        }

        /// <summary>
        /// Shared by the planogram and console commands. It sends a DialogWindowMessage with only
        /// UserControlType set.
        /// </summary>
        private void ShowDialog(System.Type control, string token)
        {
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage { UserControlType = control }, token));
        }
    }
}
