using CreditHandler;
using Discover.Ui.Activities;
using Discover.Ui.Enums;
using Discover.Ui.Lib;
using Discover.Ui.Model;
using Discover.Ui.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SessionService;
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// view model for redeem promo code screen
    /// </summary>
    public class RedeemPromoCodeViewModel : ViewModelBase
    {
        #region Public Members

        /// <summary>
        /// ok command
        /// </summary>
        public ICommand OkCommand { get; set; }
        /// <summary>
        /// cancel command
        /// </summary>
        public ICommand CancelCommand { get; set; }
        /// <summary>
        /// view loaded command
        /// </summary>
        public ICommand ViewLoadedCommand { get; set; }
        /// <summary>
        /// view unloaded command
        /// </summary>
        public ICommand ViewUnloadedCommand { get; set; }
        private string promoCode;
        /// <summary>
        /// promo code
        /// </summary>
        public string PromoCode
        {
            get
            {
                return promoCode;
            }

            set
            {
                promoCode = value;
                RaisePropertyChanged(nameof(PromoCode));
            }
        }

        /// <summary>
        /// Transaction Dto
        /// </summary>
        public TransactionDto InfoTransaction { get; set; }

        private string _promoCodeText;
        /// <summary>
        /// text for the promo code text box
        /// </summary>
        public string PromoCodeText
        {
            get
            {
                return _promoCodeText;
            }
            set
            {
                _promoCodeText = value;
                RaisePropertyChanged(nameof(PromoCodeText));
            }
        }

        private string _okText;
        /// <summary>
        /// text for the ok button
        /// </summary>
        public string OKText
        {
            get
            {
                return _okText;
            }
            set
            {
                _okText = value;
                RaisePropertyChanged(nameof(OKText));
            }
        }

        private string _cancelText;
        /// <summary>
        /// text for the cancel button
        /// </summary>
        public string CancelText
        {
            get
            {
                return _cancelText;
            }
            set
            {
                _cancelText = value;
                RaisePropertyChanged(nameof(CancelText));
            }
        }
        private System.Windows.Visibility keyboardVisibility;

        /// <summary>
        /// visibility of keyboard for editing the redeem promo code
        /// </summary>
        public System.Windows.Visibility KeyboardVisibility
        {
            get
            {
                return keyboardVisibility;
            }

            set
            {
                keyboardVisibility = value;
                RaisePropertyChanged(nameof(KeyboardVisibility));

            }
        }
        private System.Windows.Visibility regularTextBoxVisibility;
        /// <summary>
        /// visibility of regular text box for editing the redeem promo code
        /// </summary>
        public System.Windows.Visibility RegularTextBoxVisibility
        {
            get
            {
                return regularTextBoxVisibility;
            }

            set
            {
                regularTextBoxVisibility = value;
                RaisePropertyChanged(nameof(RegularTextBoxVisibility));

            }
        }
        #endregion
        #region Private Members
        /// <summary>
        /// store what the selected text box is in the horizontal keyboard
        /// </summary>
        private string SelectedTextBox = string.Empty;

        /// <summary>
        /// variable to store the value of the selected text box text when toggling between text boxes
        /// </summary>
        private string SelectedTextBoxText = string.Empty;
        #endregion
        #region Private Services

        /// <summary>
        /// activity that handles validating the redeem promo code
        /// </summary>
        private iStoredValueRedeemPromoActivity storedValueRedeemPromoActivity;

        /// <summary>
        /// session activity to load the activity responsible for redeem promo code
        /// </summary>
        private iSessionService sessionService;

        /// <summary>
        /// language service to retrive languages at runtime.
        /// </summary>
        private LanguageService.iLanguageService languageService;

        /// <summary>
        /// configuration service to retrive configuration on runtime
        /// </summary>
        private ConfigurationService.iConfigurationService configurationService;

        #endregion

        #region Private Members for Reflection

        /// <summary>
        /// array of property info
        /// used to set the textboxs values from the event emitted by the horizontal keyboard.
        /// </summary>
        private PropertyInfo[] propertyInfos;

        #endregion

        #region constructor

        /// <summary>
        /// constructor for RedeemPromoCodeViewModel
        /// </summary>
        /// <param name="session"></param>
        public RedeemPromoCodeViewModel(iSessionService session, LanguageService.iLanguageService languageService,ConfigurationService.iConfigurationService configurationService)
        {
            sessionService = session;
            this.languageService = languageService;
            this.configurationService = configurationService;

            //cancel command
            CancelCommand = new RelayCommand(Cancel);
            //ok command
            OkCommand = new RelayCommand(Ok);
            //view loaded command
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
            //view unloaded command
            ViewUnloadedCommand = new RelayCommand(ViewUnloaded);

            //Get the array of property infos that relate to the current class properties
            //used for  programatically setting the values of the text boxes
            //via the parent control. (Horizontal Keyboard)
            propertyInfos = typeof(RedeemPromoCodeViewModel).GetProperties(
                           BindingFlags.Static | BindingFlags.Public);
        }
        #endregion
       
        #region Private Methods

        /// <summary>
        /// view loaded command implementation.
        /// </summary>
        private void ViewLoaded()
        {
            // Labels are read on every load, not in the constructor, so each visit shows the
            // language current at that moment.
            PromoCodeText = languageService.GetValueToUpper("REDEEM_PROMO_CODE");
            OKText = languageService.GetValueToUpper("OK");
            CancelText = languageService.GetValueToUpper("CANCEL");

            // Cleared on every load so a code from an earlier visit is neither shown nor redeemed.
            PromoCode = string.Empty;

            //get the current storedvalueredeempromoactivity
            storedValueRedeemPromoActivity = sessionService.GetActivity<iStoredValueRedeemPromoActivity>(true);

            //pass the transaction from the info activity to the redeem promo activity
            storedValueRedeemPromoActivity.SetInfoTransaction(InfoTransaction);

            // A scanned barcode is submitted at once through Ok. This subscription is removed in
            // ViewUnloaded.
            storedValueRedeemPromoActivity.BarcodeScanned += StoredValueRedeemPromoActivity_BarcodeScanned;

            //hid for kiosks, custom keyboard for handhelds
            if (configurationService.GetValue<ConfigurationService.themeTypes>(ConfigurationService.SettingNames.THEME,ConfigurationService.themeTypes.Kiosk) == ConfigurationService.themeTypes.HandHeld ||
                configurationService.GetValue<ConfigurationService.themeTypes>(ConfigurationService.SettingNames.THEME, ConfigurationService.themeTypes.Kiosk) == ConfigurationService.themeTypes.iPad3 ||
                configurationService.GetValue<ConfigurationService.themeTypes>(ConfigurationService.SettingNames.THEME, ConfigurationService.themeTypes.Kiosk) == ConfigurationService.themeTypes.Tablet
                )
            {
                //set the visibility
                KeyboardVisibility = Visibility.Visible;
                // Reached only for the HandHeld, iPad3 and Tablet themes. An unset theme reads as
                // Kiosk and takes the else branch. After either branch the two visibilities are
                // opposite.
                RegularTextBoxVisibility = Visibility.Collapsed;

                //get the keyboard viewmodel
                KeyboardViewModel vm = SimpleIoc.Default.GetInstance<KeyboardViewModel>();

                //intialize the nofication message to emit when the keyboard is open and change the controlling text box.
                vm.KeyboardWindowMessageForOpeningKeyboard = new Model.KeyboardWindowMessage();
                // The input scope is sent as the enum member's name, "Default".
                vm.KeyboardWindowMessageForOpeningKeyboard.InputScope = nameof(Enums.InputScope.Default);
                // This must equal the name of a public property of this class, since
                // KeyboardMessage finds the target with GetProperty. "PromoCode" routes keyboard
                // entry into PromoCode.
                vm.KeyboardWindowMessageForOpeningKeyboard.TextBoxName = "PromoCode";

                // Only keyboard themes listen for keyboard messages. The other branch registers
                // nothing.
                MessengerInstance.Register<NotificationMessage<KeyboardWindowMessage>>(this, KeyboardMessage);
            }
            else
            {
                KeyboardVisibility = Visibility.Collapsed;
                RegularTextBoxVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// view unloaded command implementation.
        /// </summary>
        private void ViewUnloaded()
        {
            // This needs ViewLoaded to have fetched the activity first.
            storedValueRedeemPromoActivity.BarcodeScanned -= StoredValueRedeemPromoActivity_BarcodeScanned;
            MessengerInstance.Unregister<NotificationMessage<KeyboardWindowMessage>>(this, KeyboardMessage);
        }

        #region HorizontalKeyboard
        /// <summary>
        /// Triggers for the KeyboardWindowMessages emitted from the KeyboardViewModel.
        /// </summary>
        /// <param name="m"></param>
        private void KeyboardMessage(NotificationMessage<KeyboardWindowMessage> m)
        {

            string InputScope = m.Content.InputScope;
            // Taken from each message, so the latest message decides which property is written.
            SelectedTextBox = m.Content.TextBoxName;
            // This runs on every keyboard message, before the isKeyboardOpen check.
            TextBoxNameUpdate();
            //Fires only when the user clicks the toggle key off on the horizontal keyboard. 
            if (m.Content.isKeyboardOpen)
            {
                // The property is replaced with AllUserEntry as a whole, not appended to.
                SelectedTextBoxText = m.Content.AllUserEntry;
                // GetProperty is case-sensitive and returns null when no public property has this
                // name, so SelectedTextBox must match one exactly.
                PropertyInfo targetProperty = typeof(RedeemPromoCodeViewModel).GetProperty(SelectedTextBox);
                // The value goes to the instance SimpleIoc returns for this type. The text only
                // appears if the view is bound to that instance.
                targetProperty.SetValue(SimpleIoc.Default.GetInstance<RedeemPromoCodeViewModel>(), SelectedTextBoxText);
            }
        }

        /// <summary>
        /// Process.Start throws when Tabtip.exe is missing at that path. The exception leaves
        /// KeyboardMessage before any text is copied.
        /// </summary>
        private void TextBoxNameUpdate()
        {

            //Start the Embedded OSK
            Process.Start(new ProcessStartInfo
            {
                CreateNoWindow = true,
                FileName = @"C:\Program Files\Common Files\Microsoft Shared\Ink\Tabtip.exe",
            });

            //match the selected text box name to the property name
            foreach (PropertyInfo propertyInfo in propertyInfos)
            {
                if (SelectedTextBox.ToUpper() == propertyInfo.Name)
                {
                    SelectedTextBox = propertyInfo.Name;
                }
            }
        }
        #endregion

        /// <summary>
        /// A scanned code replaces anything typed and passes the same empty check in Ok, so an
        /// empty scan does nothing.
        /// </summary>
        private void StoredValueRedeemPromoActivity_BarcodeScanned(object sender, string promoCode)
        {
            PromoCode = promoCode;
            // Ok marshals through Dispatcher.Invoke, so this works when BarcodeScanned is raised
            // off the UI thread. Called from the UI thread, Invoke runs synchronously.
            Ok();
        }
        /// <summary>
        /// ok command implementation.
        /// </summary>
        private void Ok()
        {
            //validate that the promo not null or empty
            if (!string.IsNullOrEmpty(PromoCode))
            {
                //return to UI thread to change the app status and exit the dialog
                App.Current.Dispatcher.Invoke(() =>
                {
                    //redemm through the activity
                    storedValueRedeemPromoActivity.Redeem(PromoCode);
                    //switch the dialog to a redeem promo processing dialog
                    MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage { UserControlType = typeof(RedeemPromoCodeProcessingControl) }, NotificationMessageActionToken.RedeemPromoCodeProcessing.ToString()));
                });

            }
        }
        /// <summary>
        /// cancel command implementation.
        /// </summary>
        private void Cancel()
        {
            //complete the stored value redeem promo activity
            sessionService.Complete(storedValueRedeemPromoActivity);
            //return to the info screen
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage { UserControlType = typeof(StoredValueManageAccountControl), DialogTimeout = new DialogTimeoutMessage { Timeout = 10000 } }, NotificationMessageActionToken.StoredValueManage.ToString()));
        }
        #endregion
    }
}
