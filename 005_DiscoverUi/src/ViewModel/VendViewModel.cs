/*
 * Drives a keypad screen where the customer types a three-digit slot number. After the third digit
 * it waits half a second, looks up the planogram slot and its product in the database, and sends a
 * messenger notification that opens a product-info dialog. Two timers return the display to the
 * enter-selection prompt: MessageTimer after an invalid-selection or error message, and WaitTimer
 * after six seconds without a key press. ViewLoaded must run before the other commands, because it
 * fetches the shopping activity, loads the localized labels and sets the first prompt. Cancel and
 * AllProducts also talk to the dialog host only through the messenger.
 */
using Discover.Ui.Activities;
using Discover.Ui.Model;
using Discover.Ui.View;
using DatabaseService;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using ShoppingCartService;

namespace Discover.Ui.ViewModel
{
    public class VendViewModel : ViewModelBase
    {
        /// <summary>
        /// Both timers are System.Timers timers, so their Elapsed handlers run on a thread-pool
        /// thread, not the UI thread.
        /// </summary>
        private Timer MessageTimer;
        private Timer WaitTimer;

        private SessionService.iSessionService sessionService;
        private ShoppingCartService.iShoppingCartService shoppingCartService;
        private LanguageService.iLanguageService languageService;
        private iShoppingActivity shoppingActivity;

        /// <summary>
        /// Converted to milliseconds when the product dialog timeout is built: 30 * 1000 = 30000.
        /// </summary>
        private const int MAX_DISPLAY_TIME = 30; //in seconds
        private const int ANIMATION_DURATION = 2000; // in milliseconds

        public ICommand SelectNumberCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public ICommand AllProductsCommand { get; private set; }
        public ICommand ViewLoadedCommand { get; private set; }
        public ICommand ViewUnloadedCommand { get; private set; }

        private string cancelText;

        public string CancelText
        {
            get { return cancelText; }
            set
            {
                cancelText = value;
                RaisePropertyChanged("CancelText");
            }
        }

        private string _selectionText;

        public string SelectionText
        {
            get { return _selectionText; }
            set
            {
                _selectionText = value;
                RaisePropertyChanged("SelectionText");
            }
        }

        private string _clearText;

        public string ClearText
        {
            get { return _clearText; }
            set
            {
                _clearText = value;
                RaisePropertyChanged("ClearText");
            }
        }

        private string _deleteShortText;

        public string DeleteShortText
        {
            get { return _deleteShortText; }
            set
            {
                _deleteShortText = value;
                RaisePropertyChanged("DeleteShortText");
            }
        }

        private string _allProductsText;

        public string AllProductsText
        {
            get { return _allProductsText; }
            set
            {
                _allProductsText = value;
                RaisePropertyChanged("AllProductsText");
            }
        }

        private string _viewCartText;

        public string ViewCartText
        {
            get { return _viewCartText; }
            set
            {
                _viewCartText = value;
                RaisePropertyChanged("ViewCartText");
            }
        }

        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        public VendViewModel(SessionService.iSessionService sessionService, ShoppingCartService.iShoppingCartService shoppingCartService,
            LanguageService.iLanguageService languageService)
        {
            this.sessionService = sessionService;
            this.shoppingCartService = shoppingCartService;
            this.languageService = languageService;

            SelectNumberCommand = new RelayCommand<string>(OnSelectNumber);
            ClearCommand = new RelayCommand(OnClear);
            DeleteCommand = new RelayCommand(OnDelete);
            CancelCommand = new RelayCommand(Cancel);
            AllProductsCommand = new RelayCommand(AllProducts);
            ViewLoadedCommand = new RelayCommand(ViewLoaded);

            // Starts as empty rather than null so the Length checks in OnSelectNumber and OnDelete
            // work even before ViewLoaded sets the prompt.
            SelectionText = string.Empty;

            // AutoReset keeps its default of true here, but ClearSelection stops the timer on its
            // first tick, so the message clears once, 3000 ms after it is shown.
            MessageTimer = new Timer(3000);
            MessageTimer.Elapsed += MessageTimer_Elapsed;

            // One-shot inactivity timer. It is restarted after every digit, so the entry is
            // abandoned 6000 ms after the last key press.
            WaitTimer = new Timer(6000);
            WaitTimer.AutoReset = false;
            WaitTimer.Elapsed += WaitTimer_Elapsed;
        }

        private void ViewLoaded()
        {
            shoppingActivity = sessionService.GetActivity<iShoppingActivity>(true);

            CancelText = languageService.GetValueToUpper("CANCEL");
            ClearText = languageService.GetValueToUpper("CLEAR");
            DeleteShortText = languageService.GetValueToUpper("DELETE_SHORT");
            AllProductsText = languageService.GetValueToUpper("ALL_PRODUCTS");
            ViewCartText = languageService.GetValueToUpper("VIEW_CART");

            // Replaces any leftover entry with the prompt and stops both timers, so each visit to
            // the view starts fresh.
            ClearSelection();
        }

        /// <summary>
        /// Stopping before starting restarts the countdown from zero instead of keeping the time
        /// already elapsed.
        /// </summary>
        private void ResetWaitTimer()
        {
            WaitTimer.Stop();
            WaitTimer.Start();
        }

        private void MessageTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            ClearSelection();
        }

        private void WaitTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            ClearSelection();
        }

        /// <summary>
        /// Stopping both timers here keeps a pending tick from clearing the display again later.
        /// </summary>
        private void ClearSelection()
        {
            SelectionText = languageService.GetValueToUpper("SELECTION_ENTER");
            MessageTimer.Stop();
            WaitTimer.Stop();
        }

        /// <summary>
        /// Any text longer than three characters, such as the prompt or a message, is wiped on the
        /// first digit, and digits are then appended up to three. For example, pressing 1, 2 and 3
        /// gives "123", which triggers the lookup. The wait timer is restarted after every press,
        /// even after a lookup.
        /// </summary>
        private async void OnSelectNumber(string value)
        {
            if (SelectionText.Length > 3)
            {
                SelectionText = string.Empty;
                MessageTimer.Stop();
            }
            if (SelectionText.Length < 3)
            {
                SelectionText += value.ToString();
            }
            if (SelectionText.Length == 3)
            {
                // The delay lets the third digit stay visible briefly before the lookup replaces
                // the text.
                await Task.Delay(500);
                int selectedslot;
                // Parsing fails if any button value is not a digit, and that selection is reported
                // as invalid.
                if (int.TryParse(SelectionText, out selectedslot))
                {
                    LookupSelection(selectedslot);
                }
                else
                {
                    ShowInvalidSelection();
                }
            }

            ResetWaitTimer();
        }

        /// <summary>
        /// Follows two steps: slot number to product code, then product code to product. If the
        /// cart already holds that product (matched by Id), the existing item is shown so its
        /// quantity and slots carry over. Otherwise a new item with quantity 1 is built only for
        /// the dialog and is not added to the cart here.
        /// </summary>
        private void LookupSelection(int selection)
        {
            try
            {
                using (var db = new EfDbContext())
                {
                    // An unknown slot shows the invalid message. A slot whose product code matches
                    // no product opens no dialog, and the prompt is simply restored at the
                    // ClearSelection call below.
                    var productSelection = db.PlanogramSlots.Where(x => x.SlotNum == selection).FirstOrDefault();    
                    if (productSelection != null)
                    {
                        var selectedProduct = db.Products.Where(x => x.Code == productSelection.ProductCode).FirstOrDefault();
                        if (selectedProduct != null)
                        {
                            var existingItem = shoppingCartService.ShoppingCart.Where(x => x.Product.Id == selectedProduct.Id).FirstOrDefault();
                            ShoppingCartItem item;
                            if (existingItem == null)
                                item = new ShoppingCartItem()
                                {
                                    Product = selectedProduct,
                                    Quantity = 1,
                                    ScannedBarcode = selectedProduct.Barcodes,
                                    SlotNumbers = new System.Collections.Generic.Dictionary<int, int>()
                                };
                            else
                                item = existingItem;

                            CartItemViewModel newVM = new CartItemViewModel(item, item.SlotNumbers);

                            DialogTimeoutMessage dialogTimeout = new DialogTimeoutMessage
                                {
                                    Name = "ProductInfo",
                                    Timeout = MAX_DISPLAY_TIME * 1000
                                };

                            // The shared ProductInfoViewModel from the container is filled before
                            // the dialog message is sent, so the dialog shows this product and
                            // slot when it opens.
                            SimpleIoc.Default.GetInstance<ProductInfoViewModel>().SetProductInfo(newVM, selection);

                            var message = new DialogWindowMessage
                            {
                                UserControlType = typeof(ProductInfoControl),
                                DialogTimeout = dialogTimeout
                            };

                            // The "ShowProductInfo" token tells the receiving handler which dialog
                            // action to take; the dialog closes itself after the 30-second
                            // timeout.
                            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(message, "ShowProductInfo"));
                        }

                        ClearSelection();
                    }
                    else
                    {
                        ShowInvalidSelection();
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
        /// Starting MessageTimer together with the message means the prompt returns automatically 3
        /// seconds later.
        /// </summary>
        private void ShowInvalidSelection()
        {
            MessageTimer.Start();
            SelectionText = languageService.GetValueToUpper("SELECTION_INVALID");
        }

        private void ShowError()
        {
            MessageTimer.Start();
            SelectionText = languageService.GetValueToUpper("ERROR");
        }

        private void OnClear()
        {
            ClearSelection();
        }

        /// <summary>
        /// Removes the last character while more than one remains. With one character or none, the
        /// prompt is restored instead of leaving an empty display.
        /// </summary>
        private void OnDelete()
        {
            if(SelectionText.Length > 1)
            {
                SelectionText = SelectionText.Remove(SelectionText.Length - 1, 1);
            }
            else
            {
                ClearSelection();
            }
        }

        /// <summary>
        /// The shopping activity is completed only when the cart cannot check out. Otherwise the
        /// session stays open, and the dialog is closed in both cases.
        /// </summary>
        private void Cancel()
        {
            if (!shoppingCartService.CanCheckout())
                sessionService.Complete(shoppingActivity);

            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage(), "Close"));
        }

        /// <summary>
        /// No DialogTimeout is set here, unlike the product dialog, so this message carries no
        /// automatic close time.
        /// </summary>
        private void AllProducts()
        {
            var message = new DialogWindowMessage
            {
                UserControlType = typeof(AllProductsControl)
            };

            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(message, "ViewAllProducts"));
        }
    }
}
