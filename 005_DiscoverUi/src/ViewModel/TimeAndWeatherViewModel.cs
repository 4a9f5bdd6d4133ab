/*
 * Drives a header that shows date, time, temperature and weather icon, a language selector, and a
 * hidden operator login gesture. A one-second System.Timers.Timer, started on load and stopped on
 * unload, refreshes the date and time on each tick and reads the current weather from the
 * middleware service. DetectLanguage sizes or collapses the language row from a configuration flag
 * and paints the selected language in lime. Five taps on the login command inside one five-second
 * window, counted with a second timer, open the operator login dialog.
 */
using Discover.Ui.Model;
using Discover.Ui.View;
using ConfigurationService;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using MiddlewareService;
using NLog;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Timer = System.Timers.Timer;

namespace Discover.Ui.ViewModel
{
	public class TimeAndWeatherViewModel : ViewModelBase
	{
        private static readonly Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private string currentTime;
        private string currentDate;
        private string currentTemp;
        private string _languageText;
        private Uri _weatherImage;
        private SolidColorBrush _enColor;
        private SolidColorBrush _frColor;
        private SolidColorBrush _esColor;
        private GridLength _multiLanguageGridLength;
        private GridLength multiLanguageHeight;
        private Visibility languageVisibility;
        /// <summary>
        /// Raises Elapsed on a thread-pool thread, so ClockTimer_Elapsed runs off the UI thread; of
        /// its updates, only the weather image is marshalled through the dispatcher.
        /// </summary>
        private Timer clockTimer;
        /// <summary>
        /// Bounds the tap window: started by the first tap, and when 5000 ms pass it stops itself
        /// and resets the count.
        /// </summary>
        private Timer waitTimer;
        /// <summary>
        /// Taps counted in the current window; reset on expiry and on reaching five.
        /// </summary>
        private int clicks = 0;
        private iLanguageService languageService;
        private iConfigurationService configurationService;

        public ICommand ViewLoadedCommand { get; private set; }
        public ICommand ViewUnloadedCommand { get; private set; }
        public ICommand OpMenuLoginCommand { get; private set; }
        public ICommand ChangeLanguageCommand { get; private set; }

        public string CurrentTime
        {
            get { return currentTime; }
            set
            {
                currentTime = value;
                RaisePropertyChanged("CurrentTime");
            }
        }

        public string CurrentDate
        {
            get { return currentDate; }
            set
            {
                currentDate = value;
                RaisePropertyChanged("CurrentDate");
            }
        }

        public string CurrentTemp
        {
            get { return currentTemp; }
            set
            {
                currentTemp = value;
                RaisePropertyChanged("CurrentTemp");
            }
        }

        public string LanguageText
        {
            get { return _languageText; }
            set
            {
                _languageText = value;
                RaisePropertyChanged("LanguageText");
            }
        }

        public Uri WeatherImage
        {
            get { return _weatherImage; }
            set
            {
                _weatherImage = value;
                RaisePropertyChanged("WeatherImage");
            }
        }

        public SolidColorBrush ENColor
        {
            get { return _enColor; }
            set
            {
                _enColor = value;
                RaisePropertyChanged("ENColor");
            }
        }

        public SolidColorBrush FRColor
        {
            get { return _frColor; }
            set
            {
                _frColor = value;
                RaisePropertyChanged("FRColor");
            }
        }

        public SolidColorBrush ESColor
        {
            get { return _esColor; }
            set
            {
                _esColor = value;
                RaisePropertyChanged("ESColor");
            }
        }

        public GridLength MultiLanguageGridLength
        {
            get { return _multiLanguageGridLength; }
            set
            {
                _multiLanguageGridLength = value;
                RaisePropertyChanged("MultiLanguageGridLength");
            }
        }

        public GridLength MultiLanguageHeight
        {
            get { return multiLanguageHeight; }
            set
            {
                multiLanguageHeight = value;
                RaisePropertyChanged("MultiLanguageHeight");
            }
        }

        public Visibility LanguageVisibility
        {
            get { return languageVisibility; }
            set
            {
                languageVisibility = value;
                RaisePropertyChanged("LanguageVisibility");
            }
        }

        /// <summary>
        /// Icon code currently shown, kept so that an unchanged code does not rebuild the image Uri
        /// on every tick.
        /// </summary>
        private string Icon { get; set; }

        private iMiddlewareService MiddlewareService { get; set; }

        /// <summary>
        /// Only these codes are turned into image paths; any other code leaves the current image as
        /// it is.
        /// </summary>
        private List<string> KnownIcons = new List<string>() { "01d", "01n", "02d", "02n", "03d", "03n", "04d", "04n", "09d", "09n", "10d", "10n", "11d", "11n", "13d", "13n", "50d", "50n" };

        public TimeAndWeatherViewModel(iMiddlewareService middlewareService, iLanguageService lngSvc, iConfigurationService configurationService)
        {
            MiddlewareService = middlewareService;
            this.languageService = lngSvc;
            this.configurationService = configurationService;
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
            ViewUnloadedCommand = new RelayCommand(ViewUnloaded);
            OpMenuLoginCommand = new RelayCommand(Clicked);
            ChangeLanguageCommand = new RelayCommand(ChangeLanguage);
            // Initial values before the first tick: CurrentTime receives the short date and
            // CurrentDate the short time. Ticks later replace CurrentDate with the long time
            // format.
            CurrentTime = DateTime.Now.ToShortDateString();
            CurrentDate = DateTime.Now.ToShortTimeString();

            // Created here but not started until the view loads.
            clockTimer = new Timer
            {
                Interval = 1000
            };
            clockTimer.Elapsed += ClockTimer_Elapsed;

            waitTimer = new Timer
            {
                Interval = 5000
            };

            waitTimer.Elapsed += WaitTimer_Elapsed;
        }

        private void WaitTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopping here keeps the window from repeating, so the next tap can start a new
            // window.
            waitTimer.Stop();
            clicks = 0;
        }

        private void ViewUnloaded()
        {
            // Only the clock stops; the tap timer stops itself when its window expires.
            clockTimer.Stop();
        }

        private void ViewLoaded()
        {
            DetectLanguage();
            clockTimer.Start();
        }

        private void ChangeLanguage()
        {
            // The service switches its language first, then a "changeLanguage" notification goes
            // to registered recipients, and DetectLanguage recolours the selector for the new
            // choice.
            languageService.ChangeLanguage();
            MessengerInstance.Send(new NotificationMessage<ChangeLanguageMessage>(new ChangeLanguageMessage(), "changeLanguage"));
            DetectLanguage();
        }

        private void DetectLanguage()
        {
            // A true flag gives the language row a star share of the height. A false flag gives it
            // zero height and collapses it.
            if (configurationService.GetValue(SettingNames.MULTILANGUAGEENABLED, false))
            {
                MultiLanguageHeight = new GridLength(1, GridUnitType.Star);
            }
            else
            {
                MultiLanguageHeight = new GridLength(0, GridUnitType.Star);
                LanguageVisibility = Visibility.Collapsed;
            }
            LanguageText = languageService.GetValueToUpper("LANGUAGE");
            // At most one of the three brushes is lime; a selected language other than en, fr or
            // es leaves all three black.
            ENColor = languageService.SelectedLanguage == Iso639languages.en ? new SolidColorBrush(Colors.Lime) : new SolidColorBrush(Colors.Black);
            FRColor = languageService.SelectedLanguage == Iso639languages.fr ? new SolidColorBrush(Colors.Lime) : new SolidColorBrush(Colors.Black);
            ESColor = languageService.SelectedLanguage == Iso639languages.es ? new SolidColorBrush(Colors.Lime) : new SolidColorBrush(Colors.Black);
        }

        private void Clicked()
        {
            // Only the first tap starts the window, so it is measured from that tap. With taps at
            // 0, 1, 2, 3 and 4 s the fifth reaches five and opens the login. If the fifth tap
            // comes at 6 s, the window has already reset the count at 5 s, so that tap starts a
            // new window as tap one.
            if (!waitTimer.Enabled)
            {
                waitTimer.Start();
            }
            clicks++;

            if(clicks >= 5)
            {
                waitTimer.Stop();
                clicks = 0;
                // The shared LogInViewModel from the IoC container is flagged for operator login
                // before the dialog is requested, with a 20000 timeout named "OpMenuLogin".
                SimpleIoc.Default.GetInstance<LogInViewModel>().OperatorMenuLogin = true;
                MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage()
                {
                    UserControlType = typeof(LogInControl),
                    DialogTimeout = new DialogTimeoutMessage
                    {
                        Name = "OpMenuLogin",
                        Timeout = 20000
                    }

                }, "LoginMenu"));
            }
        }

        /// <summary>
        /// Runs once a second on a timer thread; each tick refreshes the date and time and then
        /// rereads the weather.
        /// </summary>
        private void ClockTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            CurrentTime = DateTime.Now.ToShortDateString();
            CurrentDate = DateTime.Now.ToLongTimeString();

            //Weather updater
            try
            {
                // A missing Weather object and a missing temperature both become 0 through ?. and
                // ??.
                var temp = MiddlewareService.Weather?.Temperature ?? 0;

                // A reading of exactly 0 is handled the same as no data and shows an empty
                // temperature.
                if (temp == 0)
                {
                    CurrentTemp = string.Empty;
                }
                else
                {
                    // For example, 21 becomes "21°".
                    CurrentTemp = temp + "°";

                    //If the icon is not recognized, the current icon would be kept
                    if (MiddlewareService.Weather.Icon != null) 
                    { 
                        var icon = MiddlewareService.Weather.Icon;
                        // For example, a new code "10d" gives "../Images/Weather/10d.png"; a code
                        // equal to Icon, or one not in KnownIcons, leaves the image unchanged.
                        if (icon != Icon && KnownIcons.Contains(icon))
                        {
                            string filepath = "../Images/Weather/" + icon + ".png";
                            // The Uri and the remembered Icon are both set on the UI thread, so
                            // Icon changes only when the image is actually replaced.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                WeatherImage = new Uri(filepath, UriKind.Relative);
                                Icon = icon;
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during the weather update clears the temperature, icon and image,
                // and the next tick tries again.
                logger.Error(ex, "Weather Updater - An unhandled exception has occurred");
                CurrentTemp = Icon = string.Empty;
                WeatherImage = null;
            }
        }
    }
}
