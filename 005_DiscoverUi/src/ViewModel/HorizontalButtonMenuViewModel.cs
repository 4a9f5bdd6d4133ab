/*
 * Holds the text and visibility of the four buttons in the main menu's bottom bar (view cart, all
 * products, vend, help) and turns each press into a messenger notification. The view binds to the
 * commands and properties. ViewLoadedCommand fills the captions from the language service each
 * time the view loads, so they are empty until that runs. The Vend, All Products and Help buttons
 * send a DialogWindowMessage naming the control to show. View Cart instead switches the main
 * content and then asks the container's ShoppingCartViewModel to show its products.
 */
using ConfigurationService;
using DeviceService;
using Discover.Ui.Model;
using Discover.Ui.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using System.Windows;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// Bottom button bar of the main menu. ShoppingCartViewModel sets which buttons show.
    /// </summary>
    public class HorizontalButtonMenuViewModel : ViewModelBase
    {
        /// <summary>
        /// Only languageService is read in this class; the other two services are stored from the
        /// constructor.
        /// </summary>
        private iLanguageService languageService;
        private iDeviceService deviceService;
        private iConfigurationService configurationService;
        /// <summary>
        /// Starting values: the View Cart button is hidden and the other three are visible until
        /// the Visibility setters change them.
        /// </summary>
        private Visibility viewCartVisibility = Visibility.Hidden;
        private Visibility allProductsVisibility = Visibility.Visible;
        private Visibility vendVisibility = Visibility.Visible;
        private Visibility helpVisibility = Visibility.Visible;
        private string viewCartText;
        private string allProductsText;
        private string vendText;
        private string helpText;

        /// <summary>
        /// The view binds to these commands. Each is created once in the constructor, and the
        /// private setters keep the bound instances from being replaced.
        /// </summary>
        public ICommand ViewCartCommand { get; private set; }
        public ICommand AllProductsCommand { get; private set; }
        public ICommand VendCommand { get; private set; }
        public ICommand HelpCommand { get; private set; }
        public ICommand ViewLoadedCommand { get; private set; }

        public Visibility ViewCartVisibility
        {
            get { return viewCartVisibility; }
            // Each setter raises PropertyChanged so the bound button updates at once; without it,
            // a change made after load would not reach the screen.
            set { viewCartVisibility = value; RaisePropertyChanged(nameof(ViewCartVisibility)); }
        }

        public Visibility AllProductsVisibility
        {
            get { return allProductsVisibility; }
            set { allProductsVisibility = value; RaisePropertyChanged(nameof(AllProductsVisibility)); }
        }

        public Visibility VendVisibility
        {
            get { return vendVisibility; }
            set { vendVisibility = value; RaisePropertyChanged(nameof(VendVisibility)); }
        }

        public Visibility HelpVisibility
        {
            get { return helpVisibility; }
            set { helpVisibility = value; RaisePropertyChanged(nameof(HelpVisibility)); }
        }

        public string ViewCartText
        {
            get { return viewCartText; }
            set { viewCartText = value; RaisePropertyChanged(nameof(ViewCartText)); }
        }

        public string AllProductsText
        {
            get { return allProductsText; }
            set { allProductsText = value; RaisePropertyChanged(nameof(AllProductsText)); }
        }

        public string VendText
        {
            get { return vendText; }
            set { vendText = value; RaisePropertyChanged(nameof(VendText)); }
        }

        public string HelpText
        {
            get { return helpText; }
            set { helpText = value; RaisePropertyChanged(nameof(HelpText)); }
        }

        public HorizontalButtonMenuViewModel(iLanguageService languageService, iDeviceService deviceService, iConfigurationService configurationService)
        {
            this.languageService = languageService;
            this.deviceService = deviceService;
            this.configurationService = configurationService;
            ViewCartCommand = new RelayCommand(ViewCart);
            AllProductsCommand = new RelayCommand(AllProducts);
            VendCommand = new RelayCommand(Vend);
            HelpCommand = new RelayCommand(Help);
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
        }

        /// <summary>
        /// Runs on every load of the view, not in the constructor, so each load takes the language
        /// service's current values.
        /// </summary>
        private void ViewLoaded()
        {
            ViewCartText = languageService.GetValueToUpper("VIEW_CART");
            AllProductsText = languageService.GetValueToUpper("ALL_PRODUCTS");
            VendText = languageService.GetValueToUpper("VEND");
            HelpText = languageService.GetValueToUpper("HELP");
        }

        /// <summary>
        /// Shows the cart again after AddingMoreDisplay hid it.
        /// </summary>
        private void ViewCart()
        {
            // The token "SwitchViewContent" routes this to recipients registered for it, with
            // ShoppingCartControl as the content type, rather than opening a dialog like the other
            // buttons.
            MessengerInstance.Send(new NotificationMessage<System.Type>(typeof(ShoppingCartControl), "SwitchViewContent"));
            // Resolves the container's shared ShoppingCartViewModel, not a new one, so
            // DisplayProducts acts on the cart the user already has. It runs after the switch
            // message is sent.
            SimpleIoc.Default.GetInstance<ShoppingCartViewModel>().DisplayProducts();
        }

        private void AllProducts()
        {
            // The token picks the recipient, and UserControlType tells it which control to place
            // in the dialog. No DialogTimeout is set here.
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage { UserControlType = typeof(AllProductsControl) }, "ViewAllProducts"));
        }

        private void Vend()
        {
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage { UserControlType = typeof(VendControl) }, "ViewVend"));
        }

        private void Help()
        {
            // Only Help sends a DialogTimeoutMessage (Name "Help", Timeout 30000); Vend and All
            // Products send none.
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage
            {
                UserControlType = typeof(HelpControl),
                DialogTimeout = new DialogTimeoutMessage { Name = "Help", Timeout = 30000 }
            }, "ViewHelp"));
        }
    }
}
