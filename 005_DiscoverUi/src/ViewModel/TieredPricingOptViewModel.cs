/*
 * Asks the customer whether to cover a percentage transaction fee before checkout and rebuilds the
 * cart to match the answer. Loaded formats the fee total from the cart, or from CartItem when the
 * cart is empty, then sets the button text and clears the answer flags. Yes and No record the
 * answer and call Continue. Depending on the caller-set isAddingToCart flag, Continue may set or
 * remove the per-unit fee on each product, snapshot the cart into CartItems, empty it, and re-add
 * the units through the session's shopping activity. Every answer ends with a request for the
 * checkout dialog.
 */
using CreditHandler;
using Discover.Ui.Activities;
using Discover.Ui.Model;
using Discover.Ui.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using ConfigurationService;
using System.Collections.ObjectModel;
using ShoppingCartService;
using SessionService;
using System.Linq;
namespace Discover.Ui.ViewModel
{
    public class TieredPricingOptViewModel : ViewModelBase
    {

        #region Private Members

        /// <summary>
        /// The formatted fee sentence shown in the dialog, built by Loaded.
        /// </summary>
        private string transactionFee;
        private string noText;
        private string yesText;
        private int slotNum;
        /// <summary>
        /// The product being decided on; Loaded uses it when the cart is empty, and the adding path
        /// matches against it when the cart has at most one entry.
        /// </summary>
        private CartItemViewModel _cartItem;
        /// <summary>
        /// A snapshot of the cart taken just before the cart is emptied; Continue re-adds units
        /// from it.
        /// </summary>
        private ObservableCollection<CartItemViewModel> _cartItems;
        private ShoppingCartTotal totals;
        private iLanguageService languageService;
        private iSessionService sessionService;
        private iConfigurationService configurationService;
        private iShoppingCartService shoppingCartService;
        private iCheckoutActivity checkoutActivity;
        #endregion

        #region Commands

        public System.Windows.Input.ICommand ViewLoadedCommand { get; private set; }
        public System.Windows.Input.ICommand ViewUnloadedCommand { get; private set; }
        public System.Windows.Input.ICommand YesClicked { get; private set; }
        public System.Windows.Input.ICommand NoClicked { get; private set; }

        #endregion

        #region Public Properties
        public string TransactionFee
        {
            get
            {
                return transactionFee;
            }

            set
            {
                transactionFee = value;
                RaisePropertyChanged("TransactionFee");
            }
        }
        public string NoText
        {
            get
            {
                return noText;
            }

            set
            {
                noText = value;
                RaisePropertyChanged("NoText");
            }
        }
        public string YesText
        {
            get
            {
                return yesText;
            }

            set
            {
                yesText = value;
                RaisePropertyChanged("YesText");
            }
        }

        public int SlotNum
        {
            get
            {
                return slotNum;
            }

            set
            {
                slotNum = value;
                RaisePropertyChanged("SlotNum");
            }
        }

        public CartItemViewModel CartItem
        {
            get
            {
                return _cartItem;
            }

            set
            {
                _cartItem = value;
                RaisePropertyChanged("CartItem");
            }
        }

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

        public ShoppingCartTotal Totals
        {
            get
            {
                return totals;
            }
            set
            {
                totals = value;
                RaisePropertyChanged("Totals");
            }
        }
        #endregion

        #region Constructor
        public TieredPricingOptViewModel(iLanguageService languageService ,
            iSessionService sessionService,
            iConfigurationService configurationService,
            iShoppingCartService shoppingCartService)
        {
            this.sessionService = sessionService;
            this.languageService = languageService;
            this.configurationService = configurationService;
            this.shoppingCartService = shoppingCartService;
            this.ViewLoadedCommand = new RelayCommand(this.Loaded);
            this.ViewUnloadedCommand = new RelayCommand(this.Unloaded);
            this.NoClicked = new RelayCommand(this.No);
            this.YesClicked = new RelayCommand(this.Yes);
        }
        #endregion
        #region Private Methods

        private void Loaded()
        {

            // With items in the cart, the fee covers the whole cart: each entry adds Price ×
            // Quantity × percent / 100. Example: price 2.00, quantity 3 and fee setting 4 give
            // 0.24, shown as "0.24".
            if (shoppingCartService.ShoppingCart.Count > 0)
            {
                var totalTransactionFee = 0.0m;
                foreach (var product in shoppingCartService.GetShoppingCart())
                {
                    // The fee setting is a percentage read for each entry with a fallback of zero,
                    // so an unset fee shows 0.00.
                    var _transactionFee = product.Product.Price * product.Quantity * (configurationService.GetValue(ConfigurationService.SettingNames.TRANSACTIONFEE, decimal.Zero)) / 100;
                    totalTransactionFee = totalTransactionFee + _transactionFee;
                }

                TransactionFee = string.Format(languageService.GetValue("TRANSACTION_FEE_COVER"), totalTransactionFee.ToString("0.00"));
            }
            else
            {
                // An empty cart falls back to a single unit of CartItem's product, so CartItem
                // must be set before the view loads.
                TransactionFee = string.Format(languageService.GetValue("TRANSACTION_FEE_COVER"), (((CartItem.Product.Price) * (configurationService.GetValue(ConfigurationService.SettingNames.TRANSACTIONFEE, decimal.Zero))) / 100).ToString("0.00"));
            }

            YesText = languageService.GetValueToUpper("YES");
            NoText = languageService.GetValueToUpper("NO");
            // Both answer flags are cleared on each load so Continue sees only the answer from
            // this showing.
            isYesClicked = false;
            isNoClicked = false;
            checkoutActivity = sessionService.GetActivity<Discover.Ui.Activities.iCheckoutActivity>(true);
        }

        /// <summary>
        /// Nothing is released on unload; the next Loaded resets the answer flags instead.
        /// </summary>
        private void Unloaded()
        {
        }
        /// <summary>
        /// The caller sets this before the dialog opens to choose Continue's adding path; nothing
        /// in this class resets it.
        /// </summary>
        public bool isAddingToCart = false;
        public bool isYesClicked = false;
        public bool isNoClicked = false;
        /// <summary>
        /// Yes and No each set exactly one answer flag before calling Continue, so at most one of
        /// Continue's answer branches runs.
        /// </summary>
        private void Yes()
        {
            isYesClicked = true;
            isNoClicked = false;
            Continue();
        }
        private void No()
        {
            isYesClicked = false;
            isNoClicked = true;
            Continue();
        }

        /// <summary>
        /// Every path that changes fees follows the same order: set or remove the fee, snapshot the
        /// cart into CartItems, call EmptyCart, then re-add through the shopping activity. The
        /// snapshot must come first because emptying the cart leaves nothing to iterate.
        /// </summary>
        private void Continue()
        {
            if (isAddingToCart == true)
            {
                if (isYesClicked == true)
                {
                    // On the adding path with more than one cart entry, every entry gets the
                    // per-unit fee and keeps its full quantity.
                    if (shoppingCartService.GetShoppingCart().Count > 1)
                    {
                        CartItems = new ObservableCollection<CartItemViewModel>();
                        foreach (var product in shoppingCartService.GetShoppingCart())
                        {
                            var _transactionFee = product.Product.Price * (configurationService.GetValue(ConfigurationService.SettingNames.TRANSACTIONFEE, decimal.Zero)) / 100; //%of Product Price = Transaction Fee
                            // The fee is stored on the Product per unit (price × percent / 100), as
                            // the cart totals multiply it by the quantity.
                            product.Product.Fee = _transactionFee; // Add _transactionFee to the products.fee
                            CartItems.Add(new CartItemViewModel(product, product.SlotNumbers));
                        }
                        shoppingCartService.EmptyCart();
                        var shoppingActivity = sessionService.GetActivity<Discover.Ui.Activities.iShoppingActivity>(true);
                        foreach (var cartItem in CartItems)
                        {
                            // Each unit is re-added, with the value of the first slot entry.
                            for (var count = 0; count < cartItem.Quantity; count++)
                            {
                                // An empty slot map yields the default KeyValuePair, so 0 is
                                // passed.
                                shoppingActivity.AddItem(cartItem.Product, null, cartItem.SlotNumbers.FirstOrDefault().Value);
                            }
                        }

                        MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage() { UserControlType = typeof(Discover.Ui.View.CheckoutControl) }, "Checkout"));
                    }
                    else
                    {
                        // On the adding path with zero or one entry, only an entry whose Product
                        // is the same object as CartItem.Product (reference equality) is kept and
                        // re-added; any other entry is gone once the cart is emptied.
                        CartItems = new ObservableCollection<CartItemViewModel>();
                        foreach (var product in shoppingCartService.GetShoppingCart())
                        {
                            if (product.Product == CartItem.Product)
                            {
                                var _transactionFee = CartItem.Product.Price * (configurationService.GetValue(ConfigurationService.SettingNames.TRANSACTIONFEE, decimal.Zero)) / 100; //%of Product Price = Transaction Fee
                                // The fee is written through CartItem.Product, which is the same
                                // object as the matched entry's Product.
                                CartItem.Product.Fee = _transactionFee;
                                CartItems.Add(new CartItemViewModel(product, product.SlotNumbers));
                            }

                        }
                        shoppingCartService.EmptyCart();
                        var shoppingActivity = sessionService.GetActivity<Discover.Ui.Activities.iShoppingActivity>(true);
                        foreach (var cartItem in CartItems)
                        {
                            for (var count = 0; count < cartItem.Quantity; count++)
                            {
                                shoppingActivity.AddItem(cartItem.Product, null, cartItem.SlotNumbers.FirstOrDefault().Value);
                            }
                        }

                        MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage() { UserControlType = typeof(Discover.Ui.View.CheckoutControl) }, "Checkout"));
                    }
                }
                else if (isNoClicked == true)
                {
                    // Answering No while adding leaves the cart and its fees as they are and goes
                    // straight to checkout.
                    MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage() { UserControlType = typeof(Discover.Ui.View.CheckoutControl) }, "Checkout"));
                }
            }
            else
            {
                // When not adding, the answer is applied to every cart entry.
                if (isYesClicked == true)
                {
                    CartItems = new ObservableCollection<CartItemViewModel>();
                    foreach (var product in shoppingCartService.GetShoppingCart())
                    {
                        var _transactionFee = product.Product.Price * (configurationService.GetValue(ConfigurationService.SettingNames.TRANSACTIONFEE, decimal.Zero)) / 100; //%of Product Price = Transaction Fee
                        product.Product.Fee = _transactionFee;

                        // Each unit becomes its own CartItems entry: for quantity 3, count runs 1,
                        // 2, 3 and adds three view models, all wrapping the same cart entry.
                        if (product.Quantity > 1)
                        {
                            var count = 1;
                            while (count <= product.Quantity)
                            {
                                count++;
                                CartItems.Add(new CartItemViewModel(product, product.SlotNumbers));
                            }
                        }
                        else
                        {
                            CartItems.Add(new CartItemViewModel(product, product.SlotNumbers));
                        }
                    }
                    shoppingCartService.EmptyCart();
                    var shoppingActivity = sessionService.GetActivity<Discover.Ui.Activities.iShoppingActivity>(true);
                    foreach (var cartItem in CartItems)
                    {
                        // One AddItem runs per CartItems entry, so the unit count is kept: an
                        // entry of quantity 3 was expanded above into three re-adds.
                        shoppingActivity.AddItem(cartItem.Product, null, cartItem.SlotNumbers.FirstOrDefault().Value);
                    }

                    MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage() { UserControlType = typeof(Discover.Ui.View.CheckoutControl) }, "Checkout"));
                }
                else if (isNoClicked == true)
                {
                    CartItems = new ObservableCollection<CartItemViewModel>();
                    foreach (var product in shoppingCartService.GetShoppingCart())
                    {
                        var _transactionFee = product.Product.Price * (configurationService.GetValue(ConfigurationService.SettingNames.TRANSACTIONFEE, decimal.Zero)) / 100; //%of Product Price = Transaction Fee
                        // Removes one unit's fee only when a fee is present; for example, price
                        // 2.00 at 4% with Fee 0.08 leaves 0.00. A Fee of zero is left unchanged.
                        if (product.Product.Fee > decimal.Zero)
                        {
                            product.Product.Fee = product.Product.Fee - _transactionFee;
                        }
                        // Here each cart entry gives a single CartItems entry; the quantity is
                        // expanded in the re-add loop below instead.
                        CartItems.Add(new CartItemViewModel(product, product.SlotNumbers));
                    }

                    shoppingCartService.EmptyCart();
                    var shoppingActivity = sessionService.GetActivity<Discover.Ui.Activities.iShoppingActivity>(true);
                    foreach (var cartItem in CartItems)
                    {
                        if (cartItem.Quantity > 1)
                        {
                            var count = 1;
                            // count runs from 1 to Quantity, so an entry of quantity 2 is re-added
                            // twice, while quantity 1 takes the else branch once.
                            while (count <= cartItem.Quantity)
                            {
                                count++;
                                shoppingActivity.AddItem(cartItem.Product, null, cartItem.SlotNumbers.FirstOrDefault().Value);
                            }
                        }
                        else
                        {
                            shoppingActivity.AddItem(cartItem.Product, null, cartItem.SlotNumbers.FirstOrDefault().Value);
                        }
                    }

                    MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage() { UserControlType = typeof(Discover.Ui.View.CheckoutControl) }, "Checkout"));
                }
            }
        }

        #endregion

    }
}
