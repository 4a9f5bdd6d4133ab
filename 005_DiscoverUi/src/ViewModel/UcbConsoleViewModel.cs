/*
 * Mirrors the text display of the UCB monitor service, forwards key presses to it, and opens or
 * closes its menu by sending "~". Load subscribes to DisplayChanged and unload unsubscribes; each
 * text from the service is trimmed and assigned to Display, whose setter runs CheckMenu.
 * EnableUCBMenu records whether the menu was last toggled on, and UCBMenuEnabled stays set after
 * it is toggled off until a display containing "SELECT" arrives. Until then CheckMenu presses "~"
 * again on every display that is neither "SELECT" nor the wait text.
 */
using Discover.Ui.Model;
using Discover.Ui.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Input;
using LanguageService;
using UCBMonitorService;

namespace Discover.Ui.ViewModel
{
	public class UcbConsoleViewModel : ViewModelBase
	{
        private string display;
        private string _exitConsoleText;
        private string _toggleMenuText;

        /// <summary>
        /// Set by turning the menu on. It remains true after the menu is toggled off and is cleared
        /// only by CheckMenu or on load.
        /// </summary>
        private bool UCBMenuEnabled;
        /// <summary>
        /// True while the menu is toggled on; while it is true CheckMenu does nothing.
        /// </summary>
        private bool EnableUCBMenu;

        private iUCBMonitorService ucbMonitorService;
        private iLanguageService languageService;
        public ICommand ViewLoadedCommand { get; private set; }
        public ICommand ViewUnloadedCommand { get; private set; }
        public ICommand ExitConsoleCommand { get; private set; }
        public ICommand SelectNumberCommand { get; private set; }
        public ICommand ToggleMenuCommand { get; private set; }

        public string Display
        {
            get { return display; }
            // Every assignment, including the wait text set inside CheckMenu and ToggleMenu, runs
            // CheckMenu again.
            set { display = value; RaisePropertyChanged("Display");
                //Checks on every display change if the UCB menu needs to be opened
                CheckMenu();
            }
        }

        public string ExitConsoleText
        {
            get { return _exitConsoleText; }
            set { _exitConsoleText = value; RaisePropertyChanged("ExitConsoleText"); }
        }

     public string ToggleMenuText
        {
            get { return _toggleMenuText; }
            set { _toggleMenuText = value; RaisePropertyChanged("ToggleMenuText"); }
        }

        public UcbConsoleViewModel(iUCBMonitorService ucbMonitorService, iLanguageService languageService)
        {
            this.ucbMonitorService = ucbMonitorService;
            this.languageService = languageService;

            SelectNumberCommand = new RelayCommand<string>(SelectNumber);
            ExitConsoleCommand = new RelayCommand(ExitConsole);
            ViewLoadedCommand = new RelayCommand(Loaded);
            ViewUnloadedCommand = new RelayCommand(Unloaded);
            ToggleMenuCommand = new RelayCommand(ToggleMenu);
        }

        private void Loaded()
        {
            ExitConsoleText = languageService.GetValueToUpper("EXIT_CONSOLE");
            ToggleMenuText = languageService.GetValueToUpper("TOGGLE_MENU");
            // The current display is assigned before the flags reset below, so this first
            // CheckMenu sees the flags left by the previous load.
            Display = ucbMonitorService.Display;
            ucbMonitorService.DisplayChanged += UcbMonitorService_DisplayChanged;

            UCBMenuEnabled = false;
            EnableUCBMenu = false;
        }

        private void Unloaded()
        {
            ucbMonitorService.DisplayChanged -= UcbMonitorService_DisplayChanged;
        }

        private void SelectNumber(string key)
        {
            ucbMonitorService.Key(key);
        }

        /// <summary>
        /// Toggling on sets both flags; toggling off clears only EnableUCBMenu, so CheckMenu keeps
        /// working until it sees "SELECT".
        /// </summary>
        private void ToggleMenu()
        {
            //Disables fetching the UCB console menu
            if (EnableUCBMenu)
            {
                EnableUCBMenu = false;
            }
            //Enables fetching the UCB console menu and opens it up for pax
            else 
            {
                EnableUCBMenu = true;
                UCBMenuEnabled = true;
            }
            //Presses "~" key to open or close the UCB menu
            ucbMonitorService.Key("~");
            // The wait text passes through CheckMenu without sending another key, because it
            // contains "PLEASE WAIT".
            Display = "PLEASE WAIT . . .";
        }

        private void CheckMenu()
        {
            // Example trace: toggle on (both true), then toggle off (EnableUCBMenu false) and "~"
            // is sent. A later display without "SELECT" sends "~" again and shows the wait text; a
            // display with "SELECT" clears UCBMenuEnabled and stops the loop.
            if (!EnableUCBMenu && UCBMenuEnabled)
            {
                //Indicates when the UCB menu is available
                if (Display.Contains("SELECT"))
                {
                    UCBMenuEnabled = false;
                }
                else if (!Display.Contains("PLEASE WAIT"))
                {
                    ucbMonitorService.Key("~");
                    Display = "PLEASE WAIT . . .";
                }
            }
        }

        private void ExitConsole()
        {
            // Sends an empty DialogWindowMessage; only the "CloseConsole" key tells recipients
            // what to do.
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage()
            {
            }, "CloseConsole"));
        }

        private void UcbMonitorService_DisplayChanged(object sender, string e)
        {
            // Trimming strips leading and trailing padding before the "SELECT" and "PLEASE WAIT"
            // checks in CheckMenu.
            Display = e.Trim();
        }
    }
}
