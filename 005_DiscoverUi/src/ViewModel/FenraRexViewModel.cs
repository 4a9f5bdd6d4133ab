/*
 * Turns keypad presses into three-digit slot selections and shows the product dialog for a
 * matching planogram slot. The entry text lives on the shared ShoppingCartViewModel fetched from
 * SimpleIoc, not on this class's own SelectionText. Digits accumulate through OnSelectNumber,
 * which hands a complete entry to LookupSelection, and other screens are reached only through
 * messenger notifications. Three timers share the work of resetting state: MessageTimer and
 * WaitTimer both clear the entry, and deleteClicksTimer resets the delete-press count that opens
 * the operator login after five presses on an empty entry.
 */
namespace Discover.Ui.ViewModel
{
    using DatabaseService;
    using Discover.Ui.Activities;
    using Discover.Ui.Model;
    using DeviceService;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Ioc;
    using GalaSoft.MvvmLight.Messaging;
    using LanguageService;
    using NLog;
    using SessionService;
    using ShoppingCartService;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Discover.Ui.View;
    using System.Data.Entity;
    using System.Threading;
    using System.Timers;

    public class FenraRexViewModel : ViewModelBase
    {
        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        private UserControl vendControl;
        private string _selectionText;
        private Visibility vendVisibility;
        private iSessionService sessionService;
        private iShoppingCartService shoppingCartService;
        private iLanguageService languageService;
        private iDeviceService deviceService;
        private iShoppingActivity shoppingActivity;

        /// <summary>
        /// 3000 ms timer started whenever an invalid or error message replaces the entry; its
        /// Elapsed handler is WaitTimer_Elapsed, so the message is wiped three seconds later and
        /// ClearSelection stops it again.
        /// </summary>
        private System.Timers.Timer MessageTimer;
        /// <summary>
        /// One-shot 6000 ms inactivity timer, restarted by every digit press, that clears an
        /// unfinished entry.
        /// </summary>
        private System.Timers.Timer WaitTimer;
        /// <summary>
        /// 5000 ms timer that sets the shared delete-click count back to zero, so the five
        /// empty-entry delete presses must come before it fires.
        /// </summary>
        private System.Timers.Timer deleteClicksTimer;
        /// <summary>
        /// A complete entry equal to this value makes LookupSelection call AddAll on the shared
        /// cart instead of looking up a slot.
        /// </summary>
        private int addAllSelection = 777;

        public ICommand SelectNumberCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }

        public FenraRexViewModel(iSessionService sessionService, iShoppingCartService shoppingCartService, iLanguageService languageService)
        {
            this.sessionService = sessionService;
            this.shoppingCartService = shoppingCartService;
            this.languageService = languageService;

            VendVisibility = Visibility.Visible;
            VendControl = new VendControl();

            // Tells the shell layout to show the ad banner and hide the hot buttons, time and
            // weather panel and camera while this screen is active.
            MessengerInstance.Send(new NotificationMessage<AdBannerVisible>(new AdBannerVisible() { Visible = true }, "AdBannerVisible"));
            MessengerInstance.Send(new NotificationMessage<HotButtonsVisible>(new HotButtonsVisible() { Visible = false }, "HotButtonsVisible"));
            MessengerInstance.Send(new NotificationMessage<TimeAndWeatherVisible>(new TimeAndWeatherVisible() { Visible = false }, "TimeAndWeatherVisible"));
            MessengerInstance.Send(new NotificationMessage<CameraVisible>(new CameraVisible() { Visible = false }, "CameraVisible"));

            SelectNumberCommand = new RelayCommand<string>(OnSelectNumber);
            ClearCommand = new RelayCommand(OnClear);
            DeleteCommand = new RelayCommand(OnDelete);

            SelectionText = string.Empty;

            MessageTimer = new System.Timers.Timer(3000);
            // Deliberately wired to the same handler as WaitTimer, so an expiring message and an
            // idle entry are both reset through ClearSelection.
            MessageTimer.Elapsed += WaitTimer_Elapsed;

            WaitTimer = new System.Timers.Timer(6000);
            WaitTimer.AutoReset = false;
            WaitTimer.Elapsed += WaitTimer_Elapsed;

            deleteClicksTimer = new System.Timers.Timer(5000);
            deleteClicksTimer.Elapsed += DeleteClicksTimer_Elapsed;
        }

        private void WaitTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            ClearSelection();
        }

        /// <summary>
        /// Stops itself before zeroing the count so it does not keep firing after the window has
        /// passed.
        /// </summary>
        private void DeleteClicksTimer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            ShoppingCartViewModel shoppingCart = SimpleIoc.Default.GetInstance<ShoppingCartViewModel>();
            deleteClicksTimer.Stop();
            shoppingCart.clicks = 0;
        }

        public UserControl VendControl
        {
            get
            {
                return vendControl;
            }

            set
            {
                vendControl = value;
                RaisePropertyChanged("VendControl");
            }
        }

        /// <summary>
        /// Stopping both timers here keeps a pending message or inactivity timeout from clearing a
        /// newer entry later.
        /// </summary>
        private void ClearSelection()
        {
            ShoppingCartViewModel shoppingCart = SimpleIoc.Default.GetInstance<ShoppingCartViewModel>();
            shoppingCart.SelectionText = "";

            MessageTimer.Stop();
            WaitTimer.Stop();
        }

        /// <summary>
        /// The localized message is written into the entry field itself; it is usually longer than
        /// three characters, so the next digit press wipes it first, and otherwise MessageTimer
        /// clears it after three seconds.
        /// </summary>
        public void ShowInvalidSelection()
        {
            MessageTimer.Start();

            ShoppingCartViewModel shoppingCart = SimpleIoc.Default.GetInstance<ShoppingCartViewModel>();
            shoppingCart.SelectionText = languageService.GetValue("SELECTION_INVALID");
        }

        public string SelectionText
        {
            get
            {
                return _selectionText;
            }
            set
            {
                _selectionText = value;
                RaisePropertyChanged("SelectionText");
            }
        }

        public Visibility VendVisibility
        {
            get { return vendVisibility; }
            set
            {
                vendVisibility = value;
                RaisePropertyChanged("VendVisibility");
            }
        }

        /// <summary>
        /// Stop followed by Start restarts the full 6000 ms countdown from this press.
        /// </summary>
        private void ResetWaitTimer()
        {
            WaitTimer.Stop();
            WaitTimer.Start();
        }

        /// <summary>
        /// Trace: entry "12", press "5" gives "125"; its length is 3, so after 500 ms it parses to
        /// 125 and LookupSelection(125) runs. A digit pressed while a message is showing first
        /// clears the message, then starts a new entry.
        /// </summary>
        public async void OnSelectNumber(string value)
        {
            ShoppingCartViewModel shoppingCart = SimpleIoc.Default.GetInstance<ShoppingCartViewModel>();

            // Clear Selection data and stop the message timer
            if (shoppingCart.SelectionText.Length > 3)
            {
                shoppingCart.SelectionText = string.Empty;
                MessageTimer.Stop();
            }

            if (shoppingCart.SelectionText.Length < 3)
            {
                // Digits are appended only while fewer than three are present, so the entry never
                // grows past three characters.
                shoppingCart.SelectionText += value.ToString();
            }

            if (shoppingCart.SelectionText.Length == 3)
            {
                // Keeps the full three-digit entry on screen for 500 ms before the lookup clears
                // it or replaces it with a message.
                await Task.Delay(500);
                // Parsing fails when the entry holds non-digit characters, which routes to the
                // invalid-selection message instead of a lookup.
                if (int.TryParse(shoppingCart.SelectionText, out int sel))
                {
                    LookupSelection(sel);
                }
                else
                {
                    ShowInvalidSelection();
                }
            }

            // Runs for every press, including the one that completed a lookup, so six idle seconds
            // always clear what is left.
            ResetWaitTimer();
        }

        /// <summary>
        /// Matching addAllSelection adds every product to the cart and skips the slot lookup. A
        /// known slot opens the product dialog and clears the entry. An unknown slot shows the
        /// invalid message. Any exception shows the error text and is logged.
        /// </summary>
        public void LookupSelection(int selection)
        {
            try
            {
                if (selection == addAllSelection)
                {
                    ShoppingCartViewModel shoppingCart = SimpleIoc.Default.GetInstance<ShoppingCartViewModel>();
                    shoppingCart.AddAll();
                    return;
                }
                else
                {
                    ShoppingCartItem shoppingCartItem;
                    using (var dbContext = new EfDbContext())
                    {
                        // Only the first slot with this number is used; a missing slot is the
                        // invalid-selection case below.
                        var selectedSlot = dbContext.PlanogramSlots.Where(x => x.SlotNum == selection).FirstOrDefault();

                        if (selectedSlot != null)
                        {
                            var selectedProduct = dbContext.Products.Where(x => x.Code == selectedSlot.ProductCode).FirstOrDefault();

                            if (selectedProduct != null)
                            {
                                // Reusing an item already in the cart lets the dialog show its
                                // current quantity; a new item starts at quantity 1 with an empty
                                // slot map and is not added to the cart here.
                                shoppingCartItem = shoppingCartService.ShoppingCart.Where(x => x.Product.Id == selectedProduct.Id).FirstOrDefault();

                                if (shoppingCartItem == null)
                                {
                                    shoppingCartItem = new ShoppingCartItem()
                                    {
                                        Product = selectedProduct,
                                        Quantity = 1,
                                        ScannedBarcode = selectedProduct.Barcodes,
                                        SlotNumbers = new Dictionary<int, int>()
                                    };
                                }

                                CartItemViewModel cartItemViewModel = new CartItemViewModel(shoppingCartItem, shoppingCartItem.SlotNumbers);

                                // The dialog is sent with a 30000 ms timeout under the name
                                // ProductInfo.
                                DialogTimeoutMessage dialogTimeout = new DialogTimeoutMessage()
                                {
                                    Name = "ProductInfo", Timeout = 30000
                                };

                                ProductInfoViewModel productInfoViewModel = SimpleIoc.Default.GetInstance<ProductInfoViewModel>();
                                // The product view model is filled before the message is sent, so
                                // the dialog opens with this product and slot number already set.
                                productInfoViewModel.SetProductInfo(cartItemViewModel, selection);

                                DialogWindowMessage dialog = new DialogWindowMessage()
                                {
                                    UserControlType = typeof(ProductInfoControl),
                                    DialogTimeout = dialogTimeout
                                };

                                MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(dialog, "ShowProductInfo"));
                            }

                            // Reached for a known slot whether or not its product code matched a
                            // product, so a slot with no product simply clears the entry without a
                            // message.
                            ClearSelection();

                            return;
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
                ShowError();
                logger.Error(ex, "An exception was thrown while attempting to lookup a product selection");
            }
        }

        /// <summary>
        /// Same pattern as ShowInvalidSelection, but with the localized ERROR text.
        /// </summary>
        private void ShowError()
        {
            MessageTimer.Start();

            ShoppingCartViewModel shoppingCart = SimpleIoc.Default.GetInstance<ShoppingCartViewModel>();
            shoppingCart.SelectionText = languageService.GetValue("ERROR");
        }

        /// <summary>
        /// Trace: "125" becomes "12" and the click count resets; a single character is cleared
        /// through ClearSelection; on an empty entry each press adds a click and starts
        /// deleteClicksTimer, and the fifth click opens the login dialog.
        /// </summary>
        public void OnDelete()
        {
            ShoppingCartViewModel shoppingCart = SimpleIoc.Default.GetInstance<ShoppingCartViewModel>();
            //after 5 clicks on delete key, open password
            if (shoppingCart.SelectionText.Length > 1)
            {
                shoppingCart.SelectionText = shoppingCart.SelectionText.Remove(shoppingCart.SelectionText.Length - 1, 1);
                shoppingCart.clicks = 0;
            }
            else if (shoppingCart.SelectionText.Length == 0)
            {
                shoppingCart.clicks++;
                deleteClicksTimer.Start();
            }
            else
            {
                ClearSelection();
                shoppingCart.clicks = 0;
            }

            // Checked after every branch, but only the empty-entry branch raises the count, so
            // only consecutive presses on an empty entry reach five.
            if (shoppingCart.clicks >= 5)
            {
                deleteClicksTimer.Stop();
                shoppingCart.clicks = 0;

                LogInViewModel logInViewModel = SimpleIoc.Default.GetInstance<LogInViewModel>();
                // Set before the dialog message is sent so the login view opens in operator-menu
                // mode.
                logInViewModel.OperatorMenuLogin = true;

                // The login dialog carries a 20000 ms timeout under the name OpMenuLogin.
                DialogTimeoutMessage dialogTimeout = new DialogTimeoutMessage()
                {
                    Name = "OpMenuLogin",
                    Timeout = 20000
                };

                DialogWindowMessage login = new DialogWindowMessage()
                {
                    UserControlType = typeof(LogInControl),
                    DialogTimeout = dialogTimeout
                };
                // The message name comes from MessageType.LoginMenu, which tells receivers to open
                // the login dialog rather than a product dialog.
                MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(login, MessageType.LoginMenu.ToString()));
            }
        }

        /// <summary>
        /// The session is completed only when the cart cannot be checked out; the close message is
        /// sent in every case, carrying an empty dialog message.
        /// </summary>
        public void Cancel()
        {
            if (!shoppingCartService.CanCheckout())
            {
                sessionService.Complete(shoppingActivity, null);
            }

            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage(), MessageType.Close.ToString()));
        }
        

        /// <summary>
        /// Bound to the keypad clear key; it empties the entry and stops both clearing timers.
        /// </summary>
        public void OnClear()
        {
            ClearSelection();
        }
    }
}
