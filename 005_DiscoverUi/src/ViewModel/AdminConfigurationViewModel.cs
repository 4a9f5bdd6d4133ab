/*
 * Loads every setting, sorted by name, each time the view loads and snapshots their values as a
 * saved baseline. A setting counts as changed while its current value differs from that baseline.
 * Save writes only those settings and moves the baseline forward. Exit checks the same list to
 * choose between the unsaved-changes dialog and a plain return to the admin main menu. Settings
 * stays null until the first load, so Save and Exit rely on ViewLoaded having run.
 */
using ConfigurationService;
using DatabaseService;
using DeviceService;
using Discover.Ui.Extensions;
using Discover.Ui.Model;
using Discover.Ui.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using MiddlewareService;
using SessionService;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// Admin settings editor: every setting row, edited in place. Save writes the changed values
    /// through the configuration service; leaving with unsaved changes asks first
    /// (AdminChangesNotSaved, whose OK goes on to NextMenu).
    /// </summary>
    public class AdminConfigurationViewModel : ViewModelBase
    {
        private iSessionService sessionService;
        private iDeviceService deviceService;
        private iMiddlewareService middlewareService;
        private iLanguageService languageService;
        private iConfigurationService configurationService;
        private List<Setting> settings;
        /// <summary>
        /// Last saved value per setting name, rebuilt on each load; a setting whose name is missing
        /// here is never reported as changed.
        /// </summary>
        private Dictionary<string, string> savedValues = new Dictionary<string, string>();
        private string configurationText;
        private string saveText;
        private string exitText;

        public ICommand SaveCommand { get; private set; }
        public ICommand ExitCommand { get; private set; }
        public ICommand ViewLoadedCommand { get; private set; }

        public List<Setting> Settings
        {
            get { return settings; }
            set { settings = value; RaisePropertyChanged(nameof(Settings)); }
        }

        public string ConfigurationText
        {
            get { return configurationText; }
            set { configurationText = value; RaisePropertyChanged(nameof(ConfigurationText)); }
        }

        public string SaveText
        {
            get { return saveText; }
            set { saveText = value; RaisePropertyChanged(nameof(SaveText)); }
        }

        public string ExitText
        {
            get { return exitText; }
            set { exitText = value; RaisePropertyChanged(nameof(ExitText)); }
        }

        public AdminConfigurationViewModel(iSessionService sessionService, iDeviceService deviceService, iMiddlewareService middlewareService, iLanguageService languageService, iConfigurationService configurationService)
        {
            this.sessionService = sessionService;
            this.deviceService = deviceService;
            this.middlewareService = middlewareService;
            this.languageService = languageService;
            this.configurationService = configurationService;
            SaveCommand = new RelayCommand(Save);
            ExitCommand = new RelayCommand(Exit);
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
        }

        private void ViewLoaded()
        {
            ConfigurationText = languageService.GetValueToUpper("CONFIGURATION");
            SaveText = languageService.GetValueToUpper("SAVE");
            ExitText = languageService.GetValueToUpper("EXIT");
            // A null result from GetAllSettings becomes an empty list, so the screen shows no rows
            // rather than failing.
            Settings = (SettingsExtension.GetAllSettings() ?? new List<Setting>()).OrderBy(x => x.Name).ToList();
            // ToDictionary throws if two settings share a name, so names must be unique for the
            // screen to load.
            savedValues = Settings.ToDictionary(x => x.Name, x => x.Value);
        }

        private List<Setting> ChangedSettings()
        {
            // Plain string comparison against the baseline: saved "5" with current "10" is a
            // change, while editing the value back to "5" is not.
            return Settings.Where(x => savedValues.TryGetValue(x.Name, out var saved) && saved != x.Value).ToList();
        }

        /// <summary>
        /// Saves each changed value and takes it as the new saved state.
        /// </summary>
        public void Save()
        {
            foreach (var setting in ChangedSettings())
            {
                configurationService.SaveToDB(setting.Name, setting.Value);
                // The baseline moves one setting at a time, right after its write, so if SaveToDB
                // throws part way the settings already written stay recorded as saved and the rest
                // still show as changed.
                savedValues[setting.Name] = setting.Value;
            }
        }

        private void Exit()
        {
            if (ChangedSettings().Any())
            {
                // NextMenu is set before the dialog is requested so the dialog's OK knows which
                // menu to open.
                SimpleIoc.Default.GetInstance<AdminChangesNotSavedViewModel>().NextMenu = typeof(AdminMainMenuControl);
                MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage { UserControlType = typeof(AdminChangesNotSavedControl) }, "ChangesNotSaved"));
            }
            else
            {
                MessengerInstance.Send(new NotificationMessage<AdministrativeMenuMessage>(new AdministrativeMenuMessage { UserControlType = typeof(AdminMainMenuControl) }, "ExitConfigMenu"));
            }
        }
    }
}
