/*
 * Drives a shopping cart screen as an MVVM Light view model: it mirrors the shopping cart service
 * into bindable CartItemViewModel rows and total rows, and when the service reports that checkout
 * is not possible it hides the cart and rotates promotional ads instead. Loaded must run before
 * Unloaded, because it fetches the shopping activity and attaches the cart, middleware and
 * language handlers that Unloaded later detaches. Every cart change re-enters DisplayProducts on
 * the UI dispatcher, which rebuilds the rows and calls CalculateTotals. Ads cycle through
 * StartNextAdvertisement, a fade storyboard whose Completed event calls EndPromo, and a 3 second
 * delayTimer that starts the next ad while DisplayPromos is set. A three-digit keypad entry in
 * SelectionText is looked up as a planogram slot number, and other screens are reached through
 * Messenger notifications and view models resolved from SimpleIoc.
 */
using CreditHandler;
using DatabaseService;
using DeviceService.Devices;
using Discover.Ui.Activities;
using Discover.Ui.Helpers;
using Discover.Ui.Model;
using Discover.Ui.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using MiddlewareService;
using NLog;
using SessionService;
using ShoppingCartService;
using ConfigurationService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using UdpMessageService;
using Vengo;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// Every property setter in this class raises PropertyChanged with a hand-written name string,
    /// so renaming a property means updating that string as well.
    /// </summary>
    public class ShoppingCartViewModel : ViewModelBase
    {
        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Backing field of Totals; CalculateTotals assigns Totals and then reads this field, so
        /// within that method both refer to the same ShoppingCartTotal.
        /// </summary>
        private ShoppingCartService.ShoppingCartTotal totals;

        #region Properties
        public ShoppingCartService.ShoppingCartTotal Totals
        {
            get { return totals; }
            set { totals = value; RaisePropertyChanged("Totals"); }
        }
        public ICommand AddProductCommand { get; private set; }
        public ICommand RemoveProductCommand { get; private set; }
        public ICommand SelectProductCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public ICommand CheckoutCommand { get; private set; }
        public ICommand SelectPromoCommand { get; private set; }
        public ICommand ViewLoadedCommand { get; private set; }
        public ICommand ViewUnloadedCommand { get; private set; }
        public ICommand SelectNumberCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand AddAllCommand { get; private set; }

        /// <summary>
        /// DisplayProducts may replace this collection with a new instance, so the view follows it
        /// through the setter's change notification and not only through the collection's own
        /// events.
        /// </summary>
        private ObservableCollection<CartItemViewModel> _cartItems;

        public ObservableCollection<CartItemViewModel> CartItems
        {
            get
            {
                return _cartItems;
            }
            set
            {
                _cartItems = value;
                RaisePropertyChanged("CartItems");
            }
        }

        /// <summary>
        /// Stays null until CalculateTotals first runs, which GetText triggers on load; after that
        /// it mirrors totals.Total.
        /// </summary>
        private decimal? _grandTotalValue = null;
        public decimal? GrandTotalValue
        {
            get { return _grandTotalValue; }
            set
            {
                _grandTotalValue = value;
                RaisePropertyChanged("GrandTotalValue");
            }
        }

        /// <summary>
        /// Label and amount rows in the order they are displayed, rebuilt by CalculateTotals as a
        /// new array each time so the binding refreshes.
        /// </summary>
        private Model.CartTotal[] _cartTotals;
        public Model.CartTotal[] CartTotals
        {
            get
            {
                return _cartTotals;
            }
            set
            {
                _cartTotals = value;
                RaisePropertyChanged("CartTotals");
            }
        }

        #region Text Properties

        private string _welcomeText;
        public string WelcomeText
        {
            get { return _welcomeText; }
            set { _welcomeText = value; RaisePropertyChanged("WelcomeText"); }
        }

        private string _addRemoveText;
        public string AddRemoveText
        {
            get { return _addRemoveText; }
            set { _addRemoveText = value; RaisePropertyChanged("AddRemoveText"); }
        }

        private string _quantityText;
        public string QuantityText
        {
            get { return _quantityText; }
            set { _quantityText = value; RaisePropertyChanged("QuantityText"); }
        }

        private string _modifyText;
        public string Property
        {
            get { return _modifyText; }
            set { _modifyText = value; RaisePropertyChanged("Property"); }
        }

        private string _descriptionText;
        public string DescriptionText
        {
            get { return _descriptionText; }
            set { _descriptionText = value; RaisePropertyChanged("DescriptionText"); }
        }

        private string _priceText;
        public string PriceText
        {
            get { return _priceText; }
            set { _priceText = value; RaisePropertyChanged("PriceText"); }
        }

        private string _checkoutText;
        public string CheckoutText
        {
            get { return _checkoutText; }
            set { _checkoutText = value; RaisePropertyChanged("CheckoutText"); }
        }

        private string _emptyCartText;
        public string EmptyCartText
        {
            get { return _emptyCartText; }
            set { _emptyCartText = value; RaisePropertyChanged("EmptyCartText"); }
        }

        private string totalText;
        public string TotalText
        {
            get { return totalText; }
            set { totalText = value; RaisePropertyChanged("TotalText"); }
        }
        #endregion Text Properties

        private Grid _advertisementContent;
        public Grid AdvertisementContent
        {
            get { return _advertisementContent; }
            set { _advertisementContent = value; RaisePropertyChanged("AdvertisementContent"); }
        }

        private Grid fenraRexContent;
        public Grid FenraRexContent
        {
            get { return fenraRexContent; }
            set { fenraRexContent = value; RaisePropertyChanged("FenraRexContent"); }
        }

        private Visibility _advertisementVisibility;
        public Visibility AdvertisementVisibility
        {
            get { return _advertisementVisibility; }
            set { _advertisementVisibility = value; RaisePropertyChanged("AdvertisementVisibility"); }
        }

        private Visibility _cartVisibility;
        public Visibility CartVisibility
        {
            get { return _cartVisibility; }
            set { _cartVisibility = value; RaisePropertyChanged("CartVisibility"); }
        }

        /// <summary>
        /// Star height of the tiered discount row: CalculateTotals sets 1* when a tiered discount
        /// applies and 0* otherwise, which collapses the row without a separate visibility flag.
        /// </summary>
        private GridLength tieredDiscountHeight;
        public GridLength TieredDiscountHeight
        {
            get { return tieredDiscountHeight; }
            set { tieredDiscountHeight = value; RaisePropertyChanged("TieredDiscountHeight"); }
        }

        private Visibility vendVisibility;
        public Visibility VendVisibility
        {
            get { return vendVisibility; }
            set { vendVisibility = value; RaisePropertyChanged("VendVisibility"); }
        }

        private string tieredDiscountText;
        public string TieredDiscountText
        {
            get { return tieredDiscountText; }
            set { tieredDiscountText = value; RaisePropertyChanged("TieredDiscountText"); }
        }

        private string tieredDiscountSaveText;
        public string TieredDiscountSaveText
        {
            get { return tieredDiscountSaveText; }
            set { tieredDiscountSaveText = value; RaisePropertyChanged("TieredDiscountSaveText"); }
        }

        private decimal tieredDiscountAmount;
        public decimal TieredDiscountAmount
        {
            get { return tieredDiscountAmount; }
            set { tieredDiscountAmount = value; RaisePropertyChanged("TieredDiscountAmount"); }
        }



        //For testing Scan Age validation start
        private Product productToSend;
        /// <summary>
        /// AgeRestriction stores this together with ScannedBarcodeToSend and SlotNumToSend so that
        /// ReSendTheProduct can repeat the same AddItem call after the age dialog.
        /// </summary>
        public Product ProductToSend
        {
            get { return productToSend; }
            set { productToSend = value; RaisePropertyChanged("ProductToSend"); }
        }

        private string scannedBarcodeToSend;
        public string ScannedBarcodeToSend
        {
            get { return scannedBarcodeToSend; }
            set { scannedBarcodeToSend = value; RaisePropertyChanged("ScannedBarcodeToSend"); }
        }

        private int slotNumToSend;
        public int SlotNumToSend
        {
            get { return slotNumToSend; }
            set { slotNumToSend = value; RaisePropertyChanged("SlotNumToSend"); }
        }
        //For testing Scan Age validation end

        private Visibility _allProductsVisibility;
        public Visibility AllProductsVisibility
        {
            get { return _allProductsVisibility; }
            set { _allProductsVisibility = value; RaisePropertyChanged("AllProductsVisibility"); }
        }

        private Visibility _searchVisibility;
        public Visibility SearchVisibility
        {
            get { return _searchVisibility; }
            set { _searchVisibility = value; RaisePropertyChanged("SearchVisibility"); }
        }

        private Visibility _accountVisibility;

        public Visibility AccountVisibility
        {
            get { return _accountVisibility; }
            set { _accountVisibility = value; RaisePropertyChanged("AccountVisibility"); }
        }

        private CartItemViewModel _cartItem;
        public CartItemViewModel CartItem
        {
            get { return _cartItem; }
            set { _cartItem = value; RaisePropertyChanged("CartItem"); }
        }

        /// <summary>
        /// Three digits long, so the keypad can reach it: OnSelectNumber only calls LookupSelection
        /// once SelectionText holds exactly three characters.
        /// </summary>
        int addAllSelection = 777;
        /// <summary>
        /// Holds either the digits typed so far or, after ShowError or ShowInvalidSelection, a
        /// localized message; OnSelectNumber and OnDelete branch on its Length.
        /// </summary>
        private string _selectionText;
        public string SelectionText { get { return _selectionText; } set { _selectionText = value; RaisePropertyChanged("SelectionText"); } }

        /// <summary>
        /// Promotions cached by LoadAdvertisements; DisplayProducts loads it before
        /// StartNextAdvertisement first reads it, and SelectAdvertisement looks clicked ads up here
        /// by Id.
        /// </summary>
        private List<Advertisement> advertisements;
        /// <summary>
        /// Index of the next ad to show; it is post-incremented on each show and reset to 0 when it
        /// reaches the list size, which also covers a list that shrank after a reload.
        /// </summary>
        private int CurrentPromoIndex = 0;
        /// <summary>
        /// One-shot 3 second gap between ads, or between retries when no ads are cached; its
        /// Elapsed handler is attached in Loaded and detached in Unloaded.
        /// </summary>
        private System.Timers.Timer delayTimer;
        /// <summary>
        /// Checked by DelayTimer_Elapsed: DisplayProducts sets it only in its no-checkout branch,
        /// so a pending delay shows nothing once the cart is displayed or the view has unloaded.
        /// </summary>
        private bool DisplayPromos = false;
        /// <summary>
        /// Most recent fade storyboard; EndPromo removes its Completed handler so an old storyboard
        /// cannot start another delay.
        /// </summary>
        private Storyboard story;

        private iSessionService sessionService;
        private iCreditHandlerService creditHandlerService;
        private iMiddlewareService middlewareService;
        private iShoppingCartService shoppingCartService;
        private iLanguageService languageService;
        private iConfigurationService configuration;
        private iUdpMessageService udpMessageService;
        /// <summary>
        /// Set in Loaded; Unloaded and FenraRexCancel use it, so neither may run before Loaded.
        /// </summary>
        private iShoppingActivity shoppingActivity;
        System.Timers.Timer screenSaverTimer;

        // THESE TIMERS ARE USED TO CONTROL LETTERS BEING PRINTED TO SCREEN.  FIRST ON CLICK ADDS LETTER
        // WITHOUT THIS MESSAGE IT APPEARS WHEN DELETE BUTTON IS PUSHED. SECOND ON CLICK RESETS THE TIMER.
        // THE THIRD ON CLICK CLEARS THE SCREEN. THE WAITTIMER IS STOPPED IF ANY PROCESSING OCCURS
        System.Timers.Timer MessageTimer;
        /// <summary>
        /// One-shot 6 second idle timeout for the keypad entry; ResetWaitTimer restarts it after
        /// each digit, and its handler clears the entry.
        /// </summary>
        System.Timers.Timer WaitTimer;

        //THIS IS THE TIMER FOR OPERATOR LOGIN BY DELETING 5 TIMES IN TO THE NUMBERS
        System.Timers.Timer deleteClicksTimer;
        /// <summary>
        /// Delete presses counted on an empty entry; reaching 5 opens the operator login, while
        /// DeleteClicksTimer_Elapsed and any delete on a non-empty entry reset it to 0.
        /// </summary>
        public int clicks = 0;
        #endregion

        #region Constructors

        /// <summary>
        /// Stores the injected services and creates the commands and timers; service events are
        /// only attached later, in Loaded.
        /// </summary>
        public ShoppingCartViewModel(
            iCreditHandlerService creditHandlerService,
            iMiddlewareService middlewareService,
            iShoppingCartService shoppingCartService,
            iLanguageService languageService,
            iConfigurationService configuration,
            iUdpMessageService udpMessageService,
            iSessionService sessionService)
        {
            this.creditHandlerService = creditHandlerService;
            this.middlewareService = middlewareService;
            this.shoppingCartService = shoppingCartService;
            this.languageService = languageService;
            this.configuration = configuration;
            this.udpMessageService = udpMessageService;
            this.sessionService = sessionService;

            // Each command forwards to a handler below; the generic forms receive the view's
            // CommandParameter, for example a CartItemViewModel row or the ad Id bound in
            // CreateAdvertisementButton.
            AddProductCommand = new RelayCommand<CartItemViewModel>(AddProduct);
            RemoveProductCommand = new RelayCommand<CartItemViewModel>(RemoveProduct);
            SelectPromoCommand = new RelayCommand<int>(SelectAdvertisement);
            CancelCommand = new RelayCommand(Cancel);
            CheckoutCommand = new RelayCommand(Checkout);
            ViewLoadedCommand = new RelayCommand(Loaded);
            ViewUnloadedCommand = new RelayCommand(Unloaded);
            AddAllCommand = new RelayCommand(AddAll);
            SelectNumberCommand = new RelayCommand<string>(OnSelectNumber);
            ClearCommand = new RelayCommand(OnClear);
            DeleteCommand = new RelayCommand(OnDelete);

            // With AutoReset false each Start yields exactly one Elapsed, so ad timing advances
            // only through explicit restarts from EndPromo and StartNextAdvertisement.
            delayTimer = new System.Timers.Timer();
            delayTimer.Interval = 3000;
            delayTimer.AutoReset = false;

            CartItems = new ObservableCollection<CartItemViewModel>();

            AdvertisementContent = new Grid();
            FenraRexContent = new Grid();
            // 0* keeps the tiered discount row collapsed until CalculateTotals finds a discount.
            TieredDiscountHeight = new GridLength(0, GridUnitType.Star);
            TieredDiscountText = string.Empty;
            TieredDiscountSaveText = string.Empty;
            TieredDiscountAmount = 0;
            SelectionText = string.Empty;
            // AutoReset keeps its default of true, so this timer fires every 3 seconds until
            // ClearSelection stops it; its first tick clears a shown message.
            MessageTimer = new System.Timers.Timer(3000);
            MessageTimer.Elapsed += new ElapsedEventHandler(MessageTimer_Elapsed);
            WaitTimer = new System.Timers.Timer(6000);
            WaitTimer.AutoReset = false;
            WaitTimer.Elapsed += new ElapsedEventHandler(WaitTimer_Elapsed);
            // Repeating 5 second timer whose handler stops it and zeroes clicks, which limits how
            // long the operator delete sequence may take.
            deleteClicksTimer = new System.Timers.Timer(5000);
            deleteClicksTimer.Elapsed += new ElapsedEventHandler(DeleteClicksTimer_Elapsed);

        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds one cart item for each product code that has an active planogram slot with a
        /// nonzero slot number, then switches the view to the cart and clears the keypad entry.
        /// Example: a code stocked in active slots 5 and 12 is added once, with the slot of the
        /// first row in its group, while a code found only in slot 0 or in inactive slots is
        /// skipped.
        /// </summary>
        public void AddAll()
        {
            using (var efDbContext = new DatabaseService.EfDbContext())
            {
                // Joins slots to products on product code and groups the rows by code; ToList runs
                // the query and holds the groups in memory before the context is disposed at the
                // end of the using block.
                var groups =
                    (from pl in efDbContext.PlanogramSlots
                     join p in efDbContext.Products
                         on pl.ProductCode equals p.Code
                     where pl.SlotNum != 0 && pl.Active
                     select new
                     {
                         Product = p,
                         PlanogramSlot = pl
                     }).GroupBy(p => p.Product.Code).Select(pNew => pNew).ToList();

                // The adds run on a task that is started but not awaited, so the view switch and
                // ClearSelection below happen before every item is added; each add raises the
                // cart's CollectionChanged, whose handler sends DisplayProducts back to the UI
                // thread.
                new Task(() =>
                {
                    foreach (var item in groups)
                    {
                        shoppingCartService.AddItem(item.First().Product, string.Empty, item.First().PlanogramSlot
                    .SlotNum);
                    }
                }).Start();
            }
            // Asks the host to switch its content to ShoppingCartControl.
            Messenger.Default.Send(new NotificationMessage<Type>(typeof(ShoppingCartControl), "SwitchViewContent"));
            ClearSelection();
        }

        
        /// <summary>
        /// Clears a shown error or invalid-selection message; ClearSelection also stops
        /// MessageTimer, so each message is cleared by a single tick.
        /// </summary>
        private void MessageTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            ClearSelection();
        }
        /// <summary>
        /// Clears an entry that has been idle for 6 seconds.
        /// </summary>
        private void WaitTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            ClearSelection();
        }
        /// <summary>
        /// Stopping the repeating timer here makes it fire once per start, closing the window for
        /// the five-press sequence.
        /// </summary>
        void DeleteClicksTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            deleteClicksTimer.Stop();
            clicks = 0;
        }
        /// <summary>
        /// Stop followed by Start restarts the 6 second countdown from now.
        /// </summary>
        private void ResetWaitTimer()
        {
            WaitTimer.Stop();
            WaitTimer.Start();
        }
        /// <summary>
        /// Attaches the view's event handlers and renders the current state; Unloaded detaches the
        /// same handlers and reads shoppingActivity, so this must run first.
        /// </summary>
        private void Loaded()
        {
            shoppingActivity = sessionService.GetActivity<iShoppingActivity>(true);

            // Attached here instead of in the constructor so that each load is matched by the
            // removal in Unloaded.
            delayTimer.Elapsed += DelayTimer_Elapsed;
            // Each change to the service's cart reaches ShoppingCart_CollectionChanged, which
            // redraws on the UI thread.
            shoppingCartService.ShoppingCart.CollectionChanged += ShoppingCart_CollectionChanged;
            shoppingCartService.ShoppingCartCancelled += ShoppingCartService_ShoppingCartCancelled;
            shoppingCartService.ConfirmRemoval += ShoppingCartService_ConfirmRemoval;

            // Listen for ShoppingActivity's CardReadError events
            shoppingActivity = sessionService.GetActivity<iShoppingActivity>(true);
            // Card read errors become a dialog only while checkout is possible; see
            // ShoppingActivity_CardReadError.
            shoppingActivity.CardReadError += ShoppingActivity_CardReadError;

            middlewareService.AdvertisementUpdate += MiddlewareService_AdvertisementUpdate;
            GetText();
            DisplayProducts();
            // A language change runs GetText again, which also recalculates totals so that their
            // row labels are translated.
            Messenger.Default.Register<NotificationMessage<ChangeLanguageMessage>>(this, UpdateText);
        }
        /// <summary>
        /// Fills the localized upper-case labels; for WELCOME_MESSAGE and CHECKOUT, an application
        /// resource of that name supplies the language key to look up, and without one the name
        /// itself is used as the key.
        /// </summary>
        private void GetText()
        {
            var welcomeKey = Application.Current.Resources["WELCOME_MESSAGE"] != null ? Application.Current.Resources["WELCOME_MESSAGE"].ToString() : "WELCOME_MESSAGE";
            WelcomeText = languageService.GetValueToUpper(welcomeKey);
            var checkoutKey = Application.Current.Resources["CHECKOUT"] != null ? Application.Current.Resources["CHECKOUT"].ToString() : "CHECKOUT";
            CheckoutText = languageService.GetValueToUpper(checkoutKey);
            QuantityText = languageService.GetValueToUpper("QTY");
            DescriptionText = languageService.GetValueToUpper("DESCRIPTION");
            PriceText = languageService.GetValueToUpper("PRICE");
            EmptyCartText = languageService.GetValueToUpper("EMPTY_CART");
            TotalText = languageService.GetValueToUpper("TOTAL");
            // Totals are rebuilt here because their row names also come from the language service.
            CalculateTotals();
        }
        /// <summary>
        /// Undoes each subscription made in Loaded and clears DisplayPromos, so a delay that is
        /// already running ends without starting another ad.
        /// </summary>
        private void Unloaded()
        {
            DisplayPromos = false;

            delayTimer.Elapsed -= DelayTimer_Elapsed;
            middlewareService.AdvertisementUpdate -= MiddlewareService_AdvertisementUpdate;
            shoppingCartService.ShoppingCartCancelled -= ShoppingCartService_ShoppingCartCancelled;
            shoppingCartService.ConfirmRemoval -= ShoppingCartService_ConfirmRemoval;
            // Relies on the shoppingActivity that Loaded fetched.
            shoppingActivity.CardReadError -= ShoppingActivity_CardReadError;
            shoppingCartService.ShoppingCart.CollectionChanged -= ShoppingCart_CollectionChanged;
            Messenger.Default.Unregister<NotificationMessage<ChangeLanguageMessage>>(this, UpdateText);
        }

        private void UpdateText(NotificationMessage<ChangeLanguageMessage> msg)
        {
            GetText();
        }
        /// <summary>
        /// Replaces the cached list with home-screen promotions whose optional start date has
        /// passed and whose optional end date is still ahead, both compared in UTC; DataFile is
        /// included eagerly because CreateAdvertisementButton reads its bytes after this context is
        /// disposed.
        /// </summary>
        private void LoadAdvertisements()
        {
            using (DatabaseService.EfDbContext c = new DatabaseService.EfDbContext())
            {
                advertisements = c.Advertisements.Include("DataFile")
                    .Where(p => p.AdvertisementType == AdvertisementTypes.Promotion &&
                    p.HomeScreen == true &&
                    (p.StartDate == null || p.StartDate < DateTime.UtcNow) &&
                    (p.EndDate == null || p.EndDate > DateTime.UtcNow)).ToList();
            }
        }

        /// <summary>
        /// Shows one ad and advances the index, or reloads and schedules a retry when the cache is
        /// empty. Example with three ads: successive calls show indices 0, 1 and 2, then the index
        /// reaches 3, is reset, and index 0 shows again.
        /// </summary>
        private void StartNextAdvertisement()
        {
            // Removes the previous ad button so that only the new one is displayed.
            AdvertisementContent.Children.Clear();
            if (advertisements.Any())
            {
                if (CurrentPromoIndex >= advertisements.Count())
                {
                    CurrentPromoIndex = 0;
                }
                // The wrap above keeps the index inside the list, so ElementAtOrDefault returns a
                // real ad here.
                CreateAdvertisementButton(advertisements.ElementAtOrDefault(CurrentPromoIndex++));
            }
            else
            {
                //Re-query for ads since none are in the cache
                LoadAdvertisements();
                // Retries after 3 seconds; DelayTimer_Elapsed calls back into this method only
                // while DisplayPromos is still true.
                delayTimer.Start();
            }
        }

        /// <summary>
        /// Builds a button for one ad, with its image, an optional title and an optional validity
        /// line, plus a fade-in and a delayed fade-out, and adds it to AdvertisementContent. Both
        /// the storyboard's completion and any exception end in EndPromo, which arms the 3 second
        /// gap before the next ad, so the rotation keeps going even when one ad fails to load.
        /// </summary>
        private void CreateAdvertisementButton(Advertisement currentAdvertisement)
        {
            try
            {
                //Create the image for the ad
                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                // The ad bytes are copied into a MemoryStream that becomes the bitmap's
                // StreamSource, then rewound to position 0 so that decoding starts at the first
                // byte.
                bi.StreamSource = new MemoryStream();
                // OnLoad decodes the whole image during EndInit, so the pixels no longer depend on
                // the stream afterwards.
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                using (MemoryStream stream = new MemoryStream(currentAdvertisement.DataFile.Data))
                {
                    stream.CopyTo(bi.StreamSource);
                    bi.StreamSource.Seek(0, SeekOrigin.Begin);
                }

                bi.EndInit();
                // Freezing makes the bitmap read-only and usable from any thread.
                bi.Freeze();

                //Set up the ad's button with the correct colors and themes
                var adButtonStyle = Application.Current.FindResource("MainMenuButton") as Style;
                var promoTitleStyle = Application.Current.FindResource("PromotionsButtonTextBlock") as Style;

                Grid mainGrid = new Grid();
                // Columns in a 1:2:1 ratio and rows in a 4:1:1 ratio; the image spans all three
                // columns, and the title and validity text use the two short rows when a title is
                // shown.
                mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) });
                mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.0, GridUnitType.Star) });
                mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) });

                mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4.0, GridUnitType.Star) });
                mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0, GridUnitType.Star) });
                mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0, GridUnitType.Star) });

                Button adButton = new Button
                {
                    Style = adButtonStyle
                };
                // The path resolves against the DataContext the button inherits once it is placed
                // in the view, and the parameter is bound to the ad's Id as a fixed source, so a
                // click reaches SelectAdvertisement with that Id.
                adButton.SetBinding(Button.CommandProperty, new Binding("SelectPromoCommand"));
                adButton.SetBinding(Button.CommandParameterProperty, new Binding { Source = currentAdvertisement.Id });

                Image imgAd = new Image
                {
                    Source = bi,
                    Stretch = Stretch.Uniform,
                    Margin = new Thickness(10)
                };



                // Without a title, the image fills all nine cells and the button's background and
                // border are made transparent.
                if (!currentAdvertisement.ShowTitle)
                {
                    //Set the image to display
                    adButton.Margin = new Thickness(0, 0, 0, 0);
                    adButton.Background = System.Windows.Media.Brushes.Transparent;
                    adButton.BorderBrush = System.Windows.Media.Brushes.Transparent;

                    Grid.SetRowSpan(imgAd, 3);
                    Grid.SetColumn(imgAd, 0);
                    Grid.SetColumnSpan(imgAd, 3);
                    mainGrid.Children.Add(imgAd);
                }
                else
                {
                    //Set the image to display

                    Grid.SetColumn(imgAd, 0);
                    // With a title, the image keeps row 0 across all three columns.
                    Grid.SetColumnSpan(imgAd, 3);

                    mainGrid.Children.Add(imgAd);

                    TextBlock promoTitle = new TextBlock
                    {
                        Style = promoTitleStyle,
                        Padding = new Thickness(10)
                    };
                    //If the ad has a title, print it
                    //ToUpper doesn't work for non English/Roman language sets; the font doesn't support it/has no method of showing it.
                    promoTitle.Text = currentAdvertisement.Title;

                    // DownOnly lets the Viewbox shrink a long title to fit its cell but never
                    // enlarge a short one.
                    Viewbox promoViewbox = new Viewbox() { Stretch = Stretch.Uniform, StretchDirection = StretchDirection.DownOnly };
                    promoViewbox.Child = promoTitle;


                    // With a start date, the title takes row 1 and a validity line takes row 2;
                    // without one, the title spans both rows.
                    if (currentAdvertisement.StartDate.HasValue)
                    {
                        Grid.SetColumnSpan(promoViewbox, 3);
                        Grid.SetRow(promoViewbox, 1);

                        mainGrid.Children.Add(promoViewbox);

                        // A new TextBlock and Viewbox are needed because the first pair is already
                        // a child of mainGrid.
                        promoTitle = new TextBlock
                        {
                            Style = promoTitleStyle,
                            Padding = new Thickness(10)
                        };

                        // The localized pattern receives StartDate and EndDate as format arguments
                        // 0 and 1, or only StartDate when the offer has no end date.
                        if (currentAdvertisement.EndDate.HasValue)
                        {
                            promoTitle.Text = string.Format(languageService.GetValueToUpper("OFFER_VALID_THROUGH"), currentAdvertisement.StartDate, currentAdvertisement.EndDate);
                        }
                        else
                        {
                            promoTitle.Text = string.Format(languageService.GetValueToUpper("OFFER_VALID_STARTING"), currentAdvertisement.StartDate);
                        }

                        promoViewbox = new Viewbox() { Stretch = Stretch.Uniform, StretchDirection = StretchDirection.DownOnly };
                        promoViewbox.Child = promoTitle;

                        Grid.SetColumnSpan(promoViewbox, 3);
                        Grid.SetRow(promoViewbox, 2);

                        mainGrid.Children.Add(promoViewbox);
                    }
                    else
                    {
                        Grid.SetColumnSpan(promoViewbox, 3);
                        Grid.SetRowSpan(promoViewbox, 2);
                        Grid.SetRow(promoViewbox, 1);

                        mainGrid.Children.Add(promoViewbox);
                    }
                }

                adButton.Content = mainGrid;

                // The fade-in runs from 0 to 1 s and the fade-out from 20 s to 21 s; Completed
                // then calls EndPromo, whose 3 second delay gives roughly 24 seconds per ad.
                story = new Storyboard();
                TimeSpan t = TimeSpan.FromMilliseconds(1000);
                DoubleAnimation fadeInAnimation = new DoubleAnimation
                {
                    From = 0,
                    To = 1,
                    Duration = new Duration(t)
                };

                //Fade out the item after 20 seconds
                DoubleAnimation fadeOutAnimation = new DoubleAnimation
                {
                    From = 1,
                    To = 0,
                    Duration = new Duration(t)
                };
                // BeginTime counts from the start of the storyboard, not from the end of the
                // fade-in.
                fadeOutAnimation.BeginTime = TimeSpan.FromSeconds(20);

                Storyboard.SetTarget(fadeInAnimation, adButton);
                Storyboard.SetTargetProperty(fadeInAnimation, new PropertyPath(Control.OpacityProperty));
                story.Children.Add(fadeInAnimation);
                story.Begin(adButton);

                Storyboard.SetTarget(fadeOutAnimation, adButton);
                Storyboard.SetTargetProperty(fadeOutAnimation, new PropertyPath(Control.OpacityProperty));
                story.Children.Add(fadeOutAnimation);
                // Completed moves the rotation forward; EndPromo removes this handler again.
                story.Completed += Story_Completed;
                story.Begin(adButton);

                AdvertisementContent.Children.Add(adButton);


            }
            catch (Exception ex)
            {
                // Logs the error and still calls EndPromo, so a bad image or a missing style costs
                // one delay instead of stopping the rotation.
                logger.Error(ex, "An exception was thrown while attempting to load promotional content");
                EndPromo();
            }
        }

        private void Story_Completed(object sender, EventArgs e)
        {
            EndPromo();
        }
        /// <summary>
        /// Arms the one-shot delay that leads to the next ad; the null check covers a failure
        /// before the first storyboard exists.
        /// </summary>
        private void EndPromo()
        {
            if (story != null)
            {
                story.Completed -= Story_Completed;
            }
            // Runs on a thread-pool thread, where System.Timers.Timer raises Elapsed; WPF elements
            // must be created on the dispatcher thread, so the ad is built there through a
            // synchronous Invoke.
            delayTimer.Start();
        }

        private void DelayTimer_Elapsed(object sender, EventArgs e)
        {
            if (DisplayPromos)
            {
                try
                {
                    if (Application.Current != null)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            StartNextAdvertisement();
                        });
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "An exception was thrown while attempting to display ads");
                }
            }
        }

        /// <summary>
        /// Opens the detail dialog for a clicked ad: the ad is found by Id in the cached list and
        /// handed to PromotionDetailsViewModel, then the DisplayPromo message asks the host to show
        /// PromotionDetailsControl with a 20000 ms timeout named PromoDetails.
        /// </summary>
        private void SelectAdvertisement(int promoID)
        {
            var dialogTimeout = new DialogTimeoutMessage
            {
                Timeout = 20000,
                Name = "PromoDetails"
            };
            SimpleIoc.Default.GetInstance<PromotionDetailsViewModel>().DisplayPromo(advertisements.Where(x => x.Id == promoID)
            .FirstOrDefault());
            DialogWindowMessage msg = new DialogWindowMessage
            {
                UserControlType = typeof(PromotionDetailsControl),
                DialogTimeout = dialogTimeout
            };
            Messenger.Default.Send(new NotificationMessage<DialogWindowMessage>(msg, "DisplayPromo"));
        }

        /// <summary>
        /// Reloads on the UI thread; the rotation picks up the new list at its next
        /// StartNextAdvertisement, and CurrentPromoIndex wraps if the list became shorter.
        /// </summary>
        private void MiddlewareService_AdvertisementUpdate(object sender, EventArgs e)
        {
            //When there's an update, just grab the current ads, the ad cycler should handle the rest
            Application.Current.Dispatcher.Invoke(() =>
            {
                LoadAdvertisements();
            });
        }
        /// <summary>
        /// A cancellation raised by the cart service follows the same path as the cancel button.
        /// </summary>
        private void ShoppingCartService_ShoppingCartCancelled(object sender, EventArgs e)
        {
            Cancel();
        }

        /// <summary>
        /// Gives the removal dialog a new ShoppingCartItem holding the item's Product, Quantity and
        /// ScannedBarcode, then asks the host to show RemoveProductConfirmationControl.
        /// </summary>
        private void ShoppingCartService_ConfirmRemoval(object sender, ShoppingCartService.ShoppingCartItem item)
        {
            SimpleIoc.Default.GetInstance<RemoveProductConfirmationViewModel>().SelectedProduct = new ShoppingCartService.ShoppingCartItem { Product = item.Product, Quantity = item.Quantity, ScannedBarcode = item.ScannedBarcode };
            DialogWindowMessage msg = new DialogWindowMessage()
            {
                UserControlType = typeof(RemoveProductConfirmationControl),
            };
            Messenger.Default.Send(new NotificationMessage<DialogWindowMessage>(msg, "DisplayRemoveConfirm"));
        }

        /// <summary>
        /// The cart can change off the UI thread, as AddAll adds items from a task, so the redraw
        /// is invoked on the dispatcher.
        /// </summary>
        private void ShoppingCart_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                DisplayProducts();
            });
        }

        /// <summary>
        /// Adds one more of the row's product, using the value of the first entry in its
        /// SlotNumbers, or 0 when the row has no slot numbers.
        /// </summary>
        private void AddProduct(CartItemViewModel item)
        {
            int slotNumber = 0;
            if (item.SlotNumbers.Any())
            {
                slotNumber = item.SlotNumbers.FirstOrDefault().Value;
            }
            
            shoppingCartService.AddItem(item.Product, item.ScannedBarcode, slotNumber);
        }
        /// <summary>
        /// Redraws right after the removal; the cart's CollectionChanged handler may redraw again.
        /// </summary>
        private void RemoveProduct(CartItemViewModel item)
        {
            shoppingCartService.RemoveItem(item.Product, true);
            DisplayProducts();
        }
        /// <summary>
        /// Returns to browsing with the cart hidden and the vend button shown; when rows are
        /// already in the cart, the menu shows a View Cart button and notifications hide the
        /// all-products view and show the menu control.
        /// </summary>
        public void AddingMoreDisplay()
        {
            HideCart();
            VendVisibility = Visibility.Visible;
            var vm = SimpleIoc.Default.GetInstance<HorizontalButtonMenuViewModel>();
            if (CartItems.Count > 0)
            {
                vm.ViewCartVisibility = Visibility.Visible;
                vm.AllProductsVisibility = Visibility.Hidden;
                vm.VendVisibility = Visibility.Hidden;
                Messenger.Default.Send(new NotificationMessage<AllProductVisible>(
                new AllProductVisible
                {
                    Visible = false

                }, "AllProductVisible"));
                Messenger.Default.Send(new NotificationMessage<MenuControlVisible>(
                    new MenuControlVisible
                    {
                        Visible = true
                    }, "MenuControlVisible"));
            }
        }
        /// <summary>
        /// Redraws the screen from the cart service. When CanCheckout is true it shows the cart,
        /// stops the ad rotation and rebuilds CartItems and the totals; otherwise it hides the
        /// cart, restarts the ads and sets banner, help and menu visibility. In the Vibrant theme
        /// both branches also stop the keypad timers and apply that theme's menu layout.
        /// </summary>
        public void DisplayProducts()
        {
            // Clearing first means that the no-checkout branch, which does not refill the rows,
            // leaves CartItems empty.
            CartItems.Clear();
            if (shoppingCartService.CanCheckout())
            {
                //Stop displaying banners
                DisplayPromos = false;

                ShowCart();

                // A new collection is assigned instead of reusing the old one; the setter's
                // notification rebinds the view.
                CartItems = new ObservableCollection<CartItemViewModel>();

                foreach (var item in shoppingCartService.GetShoppingCart())
                {
                    // Each row receives the item's SlotNumbers so that AddProduct can reuse its
                    // first slot.
                    CartItems.Add(new CartItemViewModel(item, item.SlotNumbers));
                }
                // Totals are computed from the rows just built, so this call has to come after the
                // loop.
                CalculateTotals();
                VendVisibility = Visibility.Hidden;

                // In the Vibrant theme the cart hides the View Cart and help buttons, shows the
                // all-products button and shows the menu control.
                if (configuration.GetValue("Theme", themeTypes.Discover) == themeTypes.Vibrant)
                {
                    deleteClicksTimer.Stop();
                    WaitTimer.Stop();
                    var vm = SimpleIoc.Default.GetInstance<HorizontalButtonMenuViewModel>();
                    vm.ViewCartVisibility = Visibility.Hidden;
                    vm.HelpVisibility = Visibility.Hidden;
                    vm.AllProductsVisibility = Visibility.Visible;
                    Messenger.Default.Send(new NotificationMessage<MenuControlVisible>(
                    new MenuControlVisible
                    {
                        Visible = true
                    }, "MenuControlVisible"));
                }
            }
            else
            {
                // Set before StartNextAdvertisement so that any delay chain it starts is allowed
                // to continue.
                DisplayPromos = true;
                HideCart();
                //Preload and show the correct ad
                LoadAdvertisements();
                // The cache was refreshed on the previous line, so the first ad shown reflects the
                // current dates.
                StartNextAdvertisement();
                VendVisibility = Visibility.Hidden;
                Messenger.Default.Send(new NotificationMessage<AdBannerVisible>(
                    new AdBannerVisible
                    {
                        Visible = false
                    },"AdBannerVisible"));

                var vm = SimpleIoc.Default.GetInstance<HorizontalButtonMenuViewModel>();
                Messenger.Default.Send(new NotificationMessage<HelpMenuVisible>(
                   new HelpMenuVisible
                   {
                       Visible = true
                   },"HelpMenuVisible"));
                vm.HelpVisibility = Visibility.Visible;

                // The Vibrant theme overrides the default layout: the vend button and ad banner
                // are shown, while help, the all-products view, time and weather, and the camera
                // are hidden.
                if (configuration.GetValue("Theme", themeTypes.Discover) == themeTypes.Vibrant)
                {
                    deleteClicksTimer.Stop();
                    WaitTimer.Stop();
                    VendVisibility = Visibility.Visible;
                    Messenger.Default.Send(new NotificationMessage<AdBannerVisible>(new AdBannerVisible
                    {
                        Visible = true

                    }, "AdBannerVisible"));

                    Messenger.Default.Send(new NotificationMessage<HelpMenuVisible>(
                        new HelpMenuVisible
                        {
                            Visible = false
                        }, "HelpMenuVisible"));

                    Messenger.Default.Send(new NotificationMessage<AllProductVisible>(
                         new AllProductVisible
                         {
                             Visible = false

                         }, "AllProductVisible"));

                    Messenger.Default.Send(new NotificationMessage<TimeAndWeatherVisible>(
                        new TimeAndWeatherVisible
                        {
                            Visible = false,

                        }, "TimeAndWeatherVisible"));

                    Messenger.Default.Send(new NotificationMessage<CameraVisible>(
                        new CameraVisible
                        {
                            Visible = false,

                        }, "CameraVisible"));

                    vm.HelpVisibility = Visibility.Hidden;

                    if (CartItems.Count > 0)
                    {
                        Messenger.Default.Send(new NotificationMessage<AllProductVisible>(
                        new AllProductVisible
                        {
                            Visible = true

                        }, "AllProductVisible"));
                    }
                    else
                    {
                        vm.AllProductsVisibility = Visibility.Hidden;
                        vm.VendVisibility = Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes Totals from the current rows and builds CartTotals in display order:
        /// SUBTOTAL, FEE if positive, DISCOUNT if positive, TAX, DEPOSIT if positive, then TOTAL,
        /// with each label falling back to its key when the language service returns null. Example:
        /// subtotal 4.00, fees 0, discounts 0.50, taxes 0.28 and deposits 0 give four rows:
        /// SUBTOTAL, DISCOUNT, TAX and TOTAL. An empty cart gives the single row TOTAL 0.00.
        /// </summary>
        private void CalculateTotals()
        {
            var totalList = new List<Model.CartTotal>();
            // Rows are turned back into service cart items holding only Product, Quantity and
            // ScannedBarcode, which GetShoppingCartTotal receives together with the configuration.
            var shoppingCartItems = CartItems.Select(x => new ShoppingCartService.ShoppingCartItem { Product = x.Product, Quantity = x.Quantity, ScannedBarcode = x.ScannedBarcode }).ToList();
            Totals = shoppingCartItems.GetShoppingCartTotal(configuration);
            // A positive tiered discount opens the discount row and fills its texts, inserting the
            // credit handler's stored-value name into the message pattern; otherwise the row
            // collapses and its texts and amount are reset.
            if (Totals.TieredDiscount > 0)
            {
                TieredDiscountHeight = new GridLength(1, GridUnitType.Star);
                TieredDiscountText = string.Format(languageService.GetValueToUpper("TIERED_DISCOUNT_MESSAGE"), creditHandlerService.GetStoredValueName());
                TieredDiscountSaveText = languageService.GetValueToUpper("TIERED_DISCOUNT_SAVE_MESSAGE");
                TieredDiscountAmount = Totals.TieredDiscount;
            }
            else
            {
                TieredDiscountHeight = new GridLength(0, GridUnitType.Star);
                TieredDiscountText = string.Empty;
                TieredDiscountSaveText = string.Empty;
                TieredDiscountAmount = 0;
            }
            if (CartItems.Any())
            {
                // The subtotal label comes from GetValue, while every other label comes from
                // GetValueToUpper.
                totalList.Add(new Model.CartTotal { Name = (languageService.GetValue("SUBTOTAL") ?? "SUBTOTAL"),
                    Amount = totals.SubTotal });

                if (totals.TotalFees > 0)
                {
                    totalList.Add(new Model.CartTotal { Name = (languageService.GetValueToUpper("FEE") ?? "FEE"),
                        Amount = totals.TotalFees });
                }
                if (totals.TotalDiscounts > 0)
                {
                    totalList.Add(new Model.CartTotal { Name = (languageService.GetValueToUpper("DISCOUNT") ?? "DISCOUNT"),
                        Amount = totals.TotalDiscounts });
                }

                totalList.Add(new Model.CartTotal { Name = (languageService.GetValueToUpper("TAX") ?? "TAX"),
                    Amount = totals.TotalTaxes });
                if (totals.TotalDeposits > 0)
                {
                    totalList.Add(new Model.CartTotal { Name = (languageService.GetValueToUpper("DEPOSIT") ?? "DEPOSIT"),
                        Amount = totals.TotalDeposits });
                }

                totalList.Add(new Model.CartTotal { Name = (languageService.GetValueToUpper("TOTAL") ?? "TOTAL"),
                    Amount = totals.Total });
            }
            else
            {
                // An empty cart shows a fixed total of 0.00 instead of a computed one.
                totalList.Add(new Model.CartTotal
                {
                    Name = (languageService.GetValueToUpper("TOTAL") ?? "TOTAL"),
                    Amount = 0.00m
                });
            }
            GrandTotalValue = totals.Total;
            CartTotals = totalList.ToArray();
        }
        /// <summary>
        /// Clears the keypad entry, empties the service cart and then redraws from its new state.
        /// </summary>
        private void EmptyCart()
        {
            SelectionText = string.Empty;
            shoppingCartService.EmptyCart();
            DisplayProducts();
        }
        /// <summary>
        /// ShowCart and HideCart set the cart and ad panels to opposite states, collapsing the
        /// hidden panel so that it takes no layout space.
        /// </summary>
        private void ShowCart()
        {
            CartVisibility = Visibility.Visible;
            AdvertisementVisibility = Visibility.Collapsed;
        }
        public void HideCart()
        {
            CartVisibility = Visibility.Collapsed;
            AdvertisementVisibility = Visibility.Visible;
        }
        /// <summary>
        /// The dialog is built on the dispatcher thread and shows the error enum's name looked up
        /// as a language key, or fixed text when that lookup returns null, with CheckoutControl as
        /// its ReturnType and a 3000 ms timeout.
        /// </summary>
        private void ShoppingActivity_CardReadError(object sender, CardReadErrorTypes e)
        {
            // Only show the payment error screen if we're on the
            // Checkout screen
            if (shoppingCartService.CanCheckout())
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var dialogViewModel = SimpleIoc.Default.GetInstance<DialogMessageViewModel>();
                    dialogViewModel.DialogMessage = languageService.GetValueToUpper(e.ToString()) ?? "Unknown Card Read Error";
                    dialogViewModel.ReturnType = typeof(CheckoutControl);
                    Messenger.Default.Send(new NotificationMessage<DialogWindowMessage>(
                        new DialogWindowMessage
                        {
                            UserControlType = typeof(DialogMessageControl),
                            DialogTimeout = new DialogTimeoutMessage
                            {
                                Timeout = 3000
                            }
                        }, "CardReadError"));
                });
            }
        }
        /// <summary>
        /// Picks the checkout route: in the Vibrant theme with a positive transaction fee,
        /// TieredPricingOptControl opens first, with isAddingToCart set to false on its view model;
        /// otherwise CheckoutControl opens directly. Example: Vibrant with a fee of 0.25 goes to
        /// tiered pricing, while Vibrant with 0.00 goes straight to checkout.
        /// </summary>
        private void Checkout()
        {
            if ((configuration.GetValue(ConfigurationService.SettingNames.THEME, ConfigurationService.themeTypes.Discover) == themeTypes.Vibrant)
                  && configuration.GetValue(SettingNames.TRANSACTIONFEE, 0.00m) > 0.00m)
            {
                SimpleIoc.Default.GetInstance<TieredPricingOptViewModel>().isAddingToCart = false;
                Messenger.Default.Send(new NotificationMessage<DialogWindowMessage>(
                    new DialogWindowMessage
                    {
                        UserControlType = typeof(TieredPricingOptControl)
                    }, "TieredPricing"));
            }
            else
            {
                Messenger.Default.Send(new NotificationMessage<DialogWindowMessage>(
                        new DialogWindowMessage
                        {
                            UserControlType = typeof(CheckoutControl)
                        }, "Checkout"));
            }
        }
        /// <summary>
        /// Abandons the current sale: it records the sale as a cancelled Sale for the snapshot view
        /// and the UDP message, then empties the cart. The sale and its totals are read before
        /// EmptyCart, because after that call the cart has no items left to record.
        /// </summary>
        private void Cancel()
        {
            // Resets the age-restriction PIN result held by the login view model.
            SimpleIoc.Default.GetInstance<LogInViewModel>().isAgeRestrictionPinSuccess = false;
            // The TakeSnapShot notification carries an empty ShoppingCartCancelledMessage; the
            // sale built below is given to ShowSnapshotViewModel directly.
            Messenger.Default.Send(new NotificationMessage<ShoppingCartCancelledMessage>(new ShoppingCartCancelledMessage(), "TakeSnapShot"));

            var showSnapshotInstance = SimpleIoc.Default.GetInstance<ShowSnapshotViewModel>();
            // This local hides the totals field and is computed from the service cart, not from
            // the displayed rows.
            var totals = shoppingCartService.GetShoppingCart().GetShoppingCartTotal(configuration);
            var sale = new Sale
            {
                SaleItems = shoppingCartService.GetShoppingCart().ToSaleItems(),
                GrandTotal = totals.Total,
                TransactionDate = DateTime.Now
            };
            showSnapshotInstance.CancelledSale = sale;
            SendCancelledSaleMessage(sale);

            // Outside the Vibrant theme, cancelling also stops the keypad timers and runs
            // FenraRexCancel before the cart is emptied.
            if (configuration.GetValue("Theme", themeTypes.Discover) != themeTypes.Vibrant)
            {
                deleteClicksTimer.Stop();
                WaitTimer.Stop();
                FenraRexCancel();
            }
            EmptyCart();

        }
        /// <summary>
        /// Completes the shopping activity through the session service when checkout is not
        /// possible, then sends a Close notification with an empty DialogWindowMessage; it needs
        /// the shoppingActivity set by Loaded.
        /// </summary>
        public void FenraRexCancel()
        {
            if (!shoppingCartService.CanCheckout())
            {
                sessionService.Complete(shoppingActivity, null);
            }
            Messenger.Default.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage(),
                "Close"));
        }
        //THESE METHODS ARE FOR KEYPAD OPERATION FOR SELECTING PRODUCT BY NUMBER
        private void ClearSelection()
        {
            // The keypad lookups, both message timers' handlers and AddAll end here, which resets
            // the entry and stops the message and idle timers.
            SelectionText = "";
            MessageTimer.Stop();
            WaitTimer.Stop();
        }
        /// <summary>
        /// Appends a keypad value and, once the entry reaches three characters, waits 500 ms and
        /// looks it up. Example: entry 12 plus 5 becomes 125, and after the pause
        /// LookupSelection(125) runs; if a message longer than three characters is showing,
        /// pressing 4 clears it first and starts the new entry 4.
        /// </summary>
        private async void OnSelectNumber(string value)
        {
            // Text longer than three characters is dropped and MessageTimer is stopped, so a shown
            // message gives way to the new digit.
            if (SelectionText.Length > 3)
            {
                SelectionText = string.Empty;
                MessageTimer.Stop();
            }
            if (SelectionText.Length < 3)
            {
                SelectionText = SelectionText + value.ToString();
            }
            if (SelectionText.Length == 3)
            {
                // The pause keeps the third digit visible before the lookup clears or replaces it.
                await Task.Delay(500);
                // An entry that does not parse as an integer is reported as invalid.
                if (int.TryParse(SelectionText, out int selection))
                {
                    LookupSelection(selection);
                }
                else
                {
                    ShowInvalidSelection();
                }
            }
            // Also runs after a lookup, so the 6 second idle countdown restarts even when the
            // lookup has already cleared the entry.
            ResetWaitTimer();
        }


        /// <summary>
        /// Finds the first planogram slot with the entered number and opens ProductInfoControl for
        /// its product, reusing the cart item when that product is already in the cart so that the
        /// dialog shows its current quantity and slots; an unknown slot shows the invalid-selection
        /// message, and any exception shows the error message and is logged.
        /// </summary>
        public void LookupSelection(int selection)
        {
            try
            {
                // Entering 777 (addAllSelection) never looks up a slot; it adds one of every active
                // slotted product via AddAll.
                if (selection == addAllSelection)
                {
                    AddAll();
                }
                else
                {
                    using (var efDbContext = new DatabaseService.EfDbContext())
                    {
                        var selectedSlot = efDbContext.PlanogramSlots.Where(x => x.SlotNum == selection).FirstOrDefault();

                        if (selectedSlot != null)
                        {
                            var selectedProduct = efDbContext.Products.Where(x => x.Code == selectedSlot.ProductCode).FirstOrDefault();
                            if (selectedProduct != null)
                            {
                                // Matches on Product.Id in the in-memory cart, not on the slot.
                                var cartItem = shoppingCartService.ShoppingCart.Where(x => x.Product.Id == selectedProduct.Id).FirstOrDefault();
                                if (cartItem == null)
                                {
                                    // A product that is not in the cart is shown as a quantity 1
                                    // preview item with its Barcodes value as the scanned barcode
                                    // and no slots; nothing is added to the cart here.
                                    cartItem = new ShoppingCartService.ShoppingCartItem { Product = selectedProduct, Quantity = 1, ScannedBarcode = selectedProduct.Barcodes, SlotNumbers = new Dictionary<int, int>() };
                                }
                                var cartItemView = new CartItemViewModel(cartItem, cartItem.SlotNumbers);
                                var dialogTimeout = new DialogTimeoutMessage
                                {
                                    Name = "ProductInfo",
                                    Timeout = 30000
                                };
                                // The entered slot number is passed along with the row.
                                SimpleIoc.Default.GetInstance<ProductInfoViewModel>().SetProductInfo(cartItemView, selection);
                                DialogWindowMessage msg = new DialogWindowMessage
                                {
                                    UserControlType = typeof(ProductInfoControl),
                                    DialogTimeout = dialogTimeout
                                };
                                Messenger.Default.Send(new NotificationMessage<DialogWindowMessage>(msg, "ShowProductInfo"));
                            }
                            // Runs for any slot that was found, whether or not a product matched
                            // its code.
                            ClearSelection();
                        }
                        else
                        {
                            ShowInvalidSelection();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // ShowError starts MessageTimer, whose first tick 3 seconds later clears the
                // message.
                ShowError();
                logger.Error(ex, "An exception was thrown while attempting to lookup a product selection");
            }
        }
        private void ShowError()
        {
            MessageTimer.Start();
            SelectionText = languageService.GetValue("ERROR");
        }
        /// <summary>
        /// Shows the localized SELECTION_INVALID text and starts MessageTimer; its first tick, 3
        /// seconds later, clears the text through ClearSelection.
        /// </summary>
        public void ShowInvalidSelection()
        {
            MessageTimer.Start();
            SelectionText = languageService.GetValue("SELECTION_INVALID");
        }

        private void OnClear()
        {
            ClearSelection();
        }
        /// <summary>
        /// Backspace for the keypad entry: with two or more characters it removes the last one,
        /// with one character it clears the entry, and a press on an empty entry counts toward the
        /// operator login; any press on a non-empty entry resets that count.
        /// </summary>
        private void OnDelete()
        {
            if (SelectionText.Length > 1)
            {
                SelectionText = SelectionText.Remove(SelectionText.Length - 1, 1);
                clicks = 0;
            }
            else if (SelectionText.Length == 0)
            {
                // The first press on an empty entry starts the 5 second timer that later zeroes
                // the count.
                clicks++;
                deleteClicksTimer.Start();
            }
            else
            {
                ClearSelection();
                clicks = 0;
            }
            // Example: five presses on an empty entry before the timer fires bring clicks to 5
            // here; the timer is stopped and the count zeroed before the dialog opens, so the next
            // sequence starts again from 0.
            if (clicks >= 5)
            {
                deleteClicksTimer.Stop();
                clicks = 0;
                // Sets OperatorMenuLogin on the login view model before LogInControl opens with a
                // 20000 ms timeout named OpMenuLogin.
                SimpleIoc.Default.GetInstance<LogInViewModel>().OperatorMenuLogin = true;
                var dialogTimeout = new DialogTimeoutMessage
                {
                    Name = "OpMenuLogin",
                    Timeout = 20000
                };
                Messenger.Default.Send(new NotificationMessage<DialogWindowMessage>(
                            new DialogWindowMessage
                            {
                                UserControlType = typeof(LogInControl),
                                DialogTimeout = dialogTimeout
                            }, "LoginMenu"));
            }
        }

        /// <summary>
        /// Broadcasts the cancelled sale as one SaleData with Canceled set and a local processing
        /// time; each sale item becomes a ProductData with its quantity, its name and its price
        /// formatted as currency under the current culture, for example 1.5 as $1.50 under en-US.
        /// </summary>
        private void SendCancelledSaleMessage(Sale sale)
        {
            var saleData = new SaleData
            {
                Canceled = true,
                Processed = DateTime.Now,
                Products = new List<ProductData>()
            };

            foreach (var item in sale.SaleItems)
            {
                saleData.Products.Add(new ProductData
                {
                    Count = item.Quantity,
                    Name = item.ProductName,
                    Price = item.Price.ToString("c")
                });
            }

            // The service receives the sale as a list with one element.
            udpMessageService.SendMessage(new List<SaleData>
            {
                saleData
            });
        }

        //For testing Scan Age validation
        public void AgeRestriction(Product product, string scannedBarcode, int slotNum)
        {
            // Stores the pending add so that ReSendTheProduct can repeat it after the
            // AgeRestrictionsControl dialog, which is requested on the UI thread with a 20000 ms
            // timeout.
            ProductToSend = product;
            ScannedBarcodeToSend = scannedBarcode;
            SlotNumToSend = slotNum;

            Application.Current.Dispatcher.Invoke(() =>
            {
                Messenger.Default.Send(new NotificationMessage<DialogWindowMessage>(
                new DialogWindowMessage
                {
                    UserControlType = typeof(AgeRestrictionsControl),
                    DialogTimeout = new DialogTimeoutMessage
                    {
                        Name = "AgeRestrictionsControl",
                        Timeout = 20000
                    }
                }, "AgeRestrictionsControl"));
            });
        }

        /// <summary>
        /// Repeats the stored add through the shopping activity fetched from the session service;
        /// it relies on AgeRestriction having set all three values first.
        /// </summary>
        public void ReSendTheProduct()
        {
            sessionService.GetActivity<iShoppingActivity>(true).AddItem(ProductToSend, ScannedBarcodeToSend, SlotNumToSend);
        }
        #endregion
    }
}
