/*
 * On each load it builds the total and payment prompt texts, claims the checkout activity and
 * listens for card read errors until unload. Only device-driven payment clients have Checkout
 * started here, on a worker thread. A card read error shows a three-second message dialog tied
 * back to this screen. Cancel switches the activity back to shopping before asking for the dialog
 * to close.
 */
using ConfigurationService;
using CreditHandler;
using DeviceService.Devices;
using Discover.Ui.Activities;
using Discover.Ui.Model;
using Discover.Ui.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using SessionService;
using ShoppingCartService;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// Checkout screen: shows the total and asks for payment. Loading it gives the checkout
    /// activity the focus, so a swipe, payment barcode or badge starts the transaction there
    /// (MainViewModel then opens the processing dialog). A device-driven payment client is started
    /// at once. Cancel gives the focus back to shopping.
    /// </summary>
    public class CheckoutViewModel : ViewModelBase
    {
        private iSessionService sessionService;
        private iCreditHandlerService creditHandlerService;
        private iShoppingCartService shoppingCartService;
        private iLanguageService languageService;
        private iConfigurationService configurationService;
        /// <summary>
        /// Kept from load so that unload removes the handler from the same activity instance.
        /// </summary>
        private iCheckoutActivity checkoutActivity;
        private string totalText;
        private string presentPaymentText;
        private string cancelText;

        public ICommand CancelCommand { get; private set; }
        public ICommand ViewLoadedCommand { get; private set; }
        public ICommand ViewUnloadedCommand { get; private set; }

        public string TotalText
        {
            get { return totalText; }
            set { totalText = value; RaisePropertyChanged(nameof(TotalText)); }
        }

        public string PresentPaymentText
        {
            get { return presentPaymentText; }
            set { presentPaymentText = value; RaisePropertyChanged(nameof(PresentPaymentText)); }
        }

        public string CancelText
        {
            get { return cancelText; }
            set { cancelText = value; RaisePropertyChanged(nameof(CancelText)); }
        }

        public CheckoutViewModel(iSessionService sessionService, iCreditHandlerService creditHandlerService, iShoppingCartService shoppingCartService, iLanguageService languageService, iConfigurationService configurationService)
        {
            this.sessionService = sessionService;
            this.creditHandlerService = creditHandlerService;
            this.shoppingCartService = shoppingCartService;
            this.languageService = languageService;
            this.configurationService = configurationService;
            CancelCommand = new RelayCommand(Cancel);
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
            ViewUnloadedCommand = new RelayCommand(ViewUnloaded);
        }

        private void ViewLoaded()
        {
            // The total is shown in currency format after the translated label, for example
            // "TOTAL: $4.50" under en-US; a missing label falls back to "TOTAL".
            TotalText = (languageService.GetValueToUpper("TOTAL") ?? "TOTAL") + ": " + shoppingCartService.GetShoppingCartTotal().Total.ToString("c");
            // The prompt's {0} takes the upper-cased stored-value name; without a translation only
            // the name shows.
            PresentPaymentText = string.Format(languageService.GetValueToUpper("PRESENT_PAYMENT") ?? "{0}", creditHandlerService.GetStoredValueName()?.ToUpper());
            CancelText = languageService.GetValueToUpper("CANCEL");
            checkoutActivity = sessionService.GetActivity<iCheckoutActivity>(true);
            checkoutActivity.CardReadError += CheckoutActivity_CardReadError;
            // Checkout waits for the processing dialog to listen, so it must not hold the UI thread.
            if (creditHandlerService.Client.DeviceDriven())
            {
                // Other payment clients get no Checkout call from this view.
                Task.Run(() => checkoutActivity.Checkout());
            }
        }

        private void ViewUnloaded()
        {
            // Without this, each reload would add another handler and a single error would open
            // several dialogs.
            checkoutActivity.CardReadError -= CheckoutActivity_CardReadError;
        }

        private void CheckoutActivity_CardReadError(object sender, CardReadErrorTypes e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                var dialogViewModel = SimpleIoc.Default.GetInstance<DialogMessageViewModel>();
                // The error enum's name is the language key; an untranslated key shows the fixed
                // fallback text.
                dialogViewModel.DialogMessage = languageService.GetValueToUpper(e.ToString()) ?? "Unknown Card Read Error";
                // ReturnType is set to this checkout screen; the message dialog times out after
                // 3000 ms.
                dialogViewModel.ReturnType = typeof(CheckoutControl);
                MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage
                {
                    UserControlType = typeof(DialogMessageControl),
                    DialogTimeout = new DialogTimeoutMessage { Timeout = 3000 }
                }, "CardReadError"));
            });
        }

        private void Cancel()
        {
            // The shopping activity is requested before the cancel message goes out, so shopping
            // already holds the activity when the checkout dialog closes.
            sessionService.GetActivity<iShoppingActivity>(true);
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage(), "CancelCheckout"));
        }
    }
}
