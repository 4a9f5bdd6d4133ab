/*
 * Builds the main menu screen from user controls held in bindable properties, plus grid row
 * heights that show or hide each region. The constructor creates every control once and sets the
 * demo caption from the type of the credit handler's client. When the view raises
 * ViewLoadedCommand, handlers are registered on the MVVM Light messenger. Visibility messages then
 * set a row height to 1.5 star or 0 star, and a Type message swaps the central content for a new
 * instance. No message reaches this object until ViewLoadedCommand has run, since nothing is
 * registered before then.
 */
using CreditHandler;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using DeviceService;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System;
using Discover.Ui.Model;
using Discover.Ui.View;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// Every region is exposed as a UserControl instance so the view can host it through binding,
    /// and each region's space comes from the matching GridLength property.
    /// </summary>
    public class MainMenuViewModel : ViewModelBase
    {
        private UserControl _currentContent;
        private UserControl adBannerControl;
        /// <summary>
        /// Until a visibility message arrives, this and the other GridLength fields hold the
        /// struct's default value, not a star size.
        /// </summary>
        private GridLength adBannerHeight;
        private UserControl timeAndWeatherControl;
        private UserControl _cameraControl;
        private UserControl _hotButtonControl;
        private GridLength hotButtonsHeight;
        private GridLength cameraHeight;
        private UserControl _menuControl;
        private GridLength menuControlHeight;
        private Visibility demoModeTextVisibility;

        private iLanguageService languageService;
        private iDeviceService deviceService;
        private iCreditHandlerService creditHandlerService;

        public ICommand ViewLoadedCommand { get; private set; }
        public ICommand ViewUnloadedCommand { get; private set; }
        /// <summary>
        /// Raises PropertyChanged only when a different instance is assigned, so assigning the same
        /// control again does not make the view rebind it.
        /// </summary>
        public UserControl CurrentContent
        {
            get
            {
                return _currentContent;
            }

            set
            {
                if (value != _currentContent)
                {
                    _currentContent = value;
                    RaisePropertyChanged("CurrentContent");
                }
            }
        }
        public UserControl AdBannerControl
        {
            get
            {
                return adBannerControl;
            }

            set
            {
                adBannerControl = value;
                RaisePropertyChanged("AdBannerControl");
            }
        }
        public GridLength AdBannerHeight
        {
            get
            {
                return adBannerHeight;
            }

            set
            {
                adBannerHeight = value;
                RaisePropertyChanged("AdBannerHeight");
            }
        }
        public UserControl TimeAndWeatherControl
        {
            get
            {
                return timeAndWeatherControl;
            }

            set
            {
                timeAndWeatherControl = value;
                RaisePropertyChanged("TimeAndWeatherControl");
            }
        }
        public UserControl CameraControl
        {
            get
            {
                return _cameraControl;
            }

            set
            {
                _cameraControl = value;
                RaisePropertyChanged("CameraControl");
            }
        }
        public UserControl HotButtonControl
        {
            get
            {
                return _hotButtonControl;
            }

            set
            {
                _hotButtonControl = value;
                RaisePropertyChanged("HotButtonControl");
            }
        }
        public GridLength HotButtonsHeight
        {
            get
            {
                return hotButtonsHeight;
            }

            set
            {
                hotButtonsHeight = value;
                RaisePropertyChanged("HotButtonsHeight");
            }
        }
        public GridLength CameraHeight
        {
            get
            {
                return cameraHeight;
            }

            set
            {
                cameraHeight = value;
                RaisePropertyChanged("CameraHeight");
            }
        }
        public UserControl MenuControl
        {
            get
            {
                return _menuControl;
            }

            set
            {
                _menuControl = value;
                RaisePropertyChanged("MenuControl");
            }
        }
        public GridLength MenuControlHeight
        {
            get
            {
                return menuControlHeight;
            }

            set
            {
                menuControlHeight = value;
                RaisePropertyChanged("MenuControlHeight");
            }
        }

        public Visibility DemoModeTextVisibility
        {
            get
            {
                return demoModeTextVisibility;
            }

            set
            {
                demoModeTextVisibility = value;
                RaisePropertyChanged("DemoModeTextVisibility");
            }
        }

        /// <summary>
        /// The controls are created here rather than on load, so the same instances persist across
        /// loaded and unloaded cycles of the view.
        /// </summary>
        public MainMenuViewModel(iCreditHandlerService creditHandlerService)
        {
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
            ViewUnloadedCommand = new RelayCommand(ViewUnloaded);
            AdBannerControl = new View.AdBannerControl();
            TimeAndWeatherControl = new View.TimeAndWeatherControl();
            CameraControl = new View.CameraControl();
            CurrentContent = new ShoppingCartControl();
            HotButtonControl = new HotButtonControl();
            MenuControl = new HorizontalButtonMenuControl();
            // The `is` test also matches any subclass of Demo, so such a client shows the demo
            // caption too.
            if (creditHandlerService.Client is Demo)
            {
                // Visible shows the demo caption; Hidden in the other branch keeps its layout
                // space but draws nothing.
                DemoModeTextVisibility = Visibility.Visible;
            } else
            {
                DemoModeTextVisibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Each registration uses this object as the recipient, and the messenger calls the handler
        /// for messages sent with that exact generic NotificationMessage type.
        /// </summary>
        private void ViewLoaded()
        {
            MessengerInstance.Register<NotificationMessage<Type>>(this, SwitchViewContext);
            MessengerInstance.Register<NotificationMessage<AdBannerVisible>>(this, AdBannerVisible);
            MessengerInstance.Register<NotificationMessage<HotButtonsVisible>>(this, HotButtonsVisible);
            MessengerInstance.Register<NotificationMessage<TimeAndWeatherVisible>>(this, TimeAndWeatherVisible);
            MessengerInstance.Register<NotificationMessage<CameraVisible>>(this, CameraVisible);
            MessengerInstance.Register<NotificationMessage<MenuControlVisible>>(this, MenuControlVisible);
            MessengerInstance.Register<NotificationMessage<HelpMenuVisible>>(this, HelpMenuVisible);
            MessengerInstance.Register<NotificationMessage<AllProductVisible>>(this, AllProductVisible);
        }
        /// <summary>
        /// Removes the content-switch, ad banner and hot button handlers for this recipient.
        /// </summary>
        private void ViewUnloaded()
        {
            MessengerInstance.Unregister<NotificationMessage<Type>>(this, SwitchViewContext);
            MessengerInstance.Unregister<NotificationMessage<AdBannerVisible>>(this, AdBannerVisible);
            MessengerInstance.Unregister<NotificationMessage<HotButtonsVisible>>(this, HotButtonsVisible);
        }

        /// <summary>
        /// Star sizing shares the grid's remaining space between star rows by their values, so 1.5
        /// gives the banner one and a half shares. For example, beside a single 1 star row, the
        /// banner gets 1.5 of 2.5, which is 60 percent. A value of 0 star leaves the row with no
        /// height, which hides the banner without removing the control.
        /// </summary>
        private void AdBannerVisible(NotificationMessage<AdBannerVisible> message)
        {
            if (message.Content.Visible)
            {
                AdBannerHeight = new GridLength(1.5, GridUnitType.Star);
            }
            else
            {
                AdBannerHeight = new GridLength(0, GridUnitType.Star);
            }
        }
        private void HotButtonsVisible(NotificationMessage<HotButtonsVisible> message)
        {
            if (message.Content.Visible)
            {
                HotButtonsHeight = new GridLength(1.5, GridUnitType.Star);
            }
            else
            {
                HotButtonsHeight= new GridLength(0, GridUnitType.Star);
            }
        }
        private void CameraVisible(NotificationMessage<CameraVisible> message)
        {
            if (message.Content.Visible)
            {
                CameraHeight = new GridLength(1.5, GridUnitType.Star);
            }
            else
            {
                CameraHeight = new GridLength(0, GridUnitType.Star);
            }
        }
        /// <summary>
        /// Writes CameraHeight, so this message and CameraVisible set the same row and the one
        /// handled last decides its height.
        /// </summary>
        private void TimeAndWeatherVisible(NotificationMessage<TimeAndWeatherVisible> message)
        {
            if (message.Content.Visible)
            {
                CameraHeight = new GridLength(1.5, GridUnitType.Star);
            }
            else
            {
                CameraHeight = new GridLength(0, GridUnitType.Star);
            }
        }
        private void MenuControlVisible(NotificationMessage<MenuControlVisible> message)
        {
            if (message.Content.Visible)
            {
                MenuControlHeight = new GridLength(1.5, GridUnitType.Star);
            }
            else
            {
                MenuControlHeight = new GridLength(0, GridUnitType.Star);
            }
        }

        /// <summary>
        /// This handler and AllProductVisible write MenuControlHeight, the same row
        /// MenuControlVisible drives. The last of the three messages handled sets the menu row.
        /// </summary>
        private void HelpMenuVisible(NotificationMessage<HelpMenuVisible> message)
        {
            if (message.Content.Visible)
            {
                MenuControlHeight = new GridLength(1.5, GridUnitType.Star);
            }
            else
            {
                MenuControlHeight = new GridLength(0, GridUnitType.Star);
            }
        }
        private void AllProductVisible(NotificationMessage<AllProductVisible> message)
        {
            if (message.Content.Visible)
            {
                MenuControlHeight = new GridLength(1.5, GridUnitType.Star);
            }
            else
            {
                MenuControlHeight = new GridLength(0, GridUnitType.Star);
            }
        }
        /// <summary>
        /// Only a notification that exactly matches "SwitchViewContent", compared case-sensitively,
        /// causes a switch. Other Type messages are ignored.
        /// </summary>
        public void SwitchViewContext(NotificationMessage<Type> msgType)
        {
            if (msgType.Notification == "SwitchViewContent")
            {
                // If the requested type is already shown, the existing instance is kept with its
                // state. _currentContent is never null here, because the constructor sets it to a
                // ShoppingCartControl.
                if (_currentContent.GetType() != msgType.Content)
                {
                    // Activator.CreateInstance needs a public parameterless constructor on the
                    // type, and the cast throws InvalidCastException if the type is not a
                    // UserControl. Either failure leaves CurrentContent unchanged.
                    CurrentContent = (UserControl)Activator.CreateInstance(msgType.Content);
                }
            }
        }
    }
}
