/*
 * Backs the product detail dialog for one cart item. A caller passes the item and a slot number to
 * SetProductInfo, which also sets the price text and image. ViewLoaded fills only the button
 * captions. Adding passes the product, its scanned barcode and a slot to the session's
 * iShoppingActivity, then runs the same close path. Closing either reopens the all-products grid
 * on a stored page or sends a plain close message.
 */
using ConfigurationService;
using CreditHandler;
using DatabaseService;
using Discover.Ui.Activities;
using Discover.Ui.Extensions;
using Discover.Ui.Model;
using Discover.Ui.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using SessionService;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// Product detail dialog. Callers fill it through SetProductInfo before they open
    /// ProductInfoControl; Add puts one more of the product in the cart. Opened from the
    /// all-products grid (GoBackToAllProducts), Add and Close return to that grid's page.
    /// </summary>
    public class ProductInfoViewModel : ViewModelBase
    {
        private iCreditHandlerService creditHandlerService;
        private iSessionService sessionService;
        private iLanguageService languageService;
        private iConfigurationService configurationService;
        /// <summary>
        /// The item on display. SetProductInfo is the only place in this class that sets it, and
        /// AddToCart reads Product, ScannedBarcode and SlotNumbers from it.
        /// </summary>
        private CartItemViewModel cartItem;
        /// <summary>
        /// Slot number given to SetProductInfo. AddToCart treats a value above 0 as a chosen slot.
        /// </summary>
        private int selection;
        private ImageSource productImage;
        private string addToCartText;
        private string closeText;
        private string priceText;

        public ICommand AddToCartCommand { get; private set; }
        public ICommand CloseCommand { get; private set; }
        public ICommand ViewLoadedCommand { get; private set; }

        /// <summary>
        /// Set by the caller after SetProductInfo, since that call resets it to false.
        /// AllProductsIndex is the grid page that Close restores.
        /// </summary>
        public bool GoBackToAllProducts { get; set; }
        public int AllProductsIndex { get; set; }

        public CartItemViewModel CartItem
        {
            get { return cartItem; }
            set { cartItem = value; RaisePropertyChanged(nameof(CartItem)); }
        }

        public ImageSource ProductImage
        {
            get { return productImage; }
            set { productImage = value; RaisePropertyChanged(nameof(ProductImage)); }
        }

        public string PriceText
        {
            get { return priceText; }
            set { priceText = value; RaisePropertyChanged(nameof(PriceText)); }
        }

        public string AddToCartText
        {
            get { return addToCartText; }
            set { addToCartText = value; RaisePropertyChanged(nameof(AddToCartText)); }
        }

        public string CloseText
        {
            get { return closeText; }
            set { closeText = value; RaisePropertyChanged(nameof(CloseText)); }
        }

        public ProductInfoViewModel(iCreditHandlerService creditHandlerService, iSessionService sessionService, iLanguageService languageService, iConfigurationService configurationService)
        {
            this.creditHandlerService = creditHandlerService;
            this.sessionService = sessionService;
            this.languageService = languageService;
            this.configurationService = configurationService;
            AddToCartCommand = new RelayCommand(AddToCart);
            CloseCommand = new RelayCommand(Close);
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
        }

        /// <summary>
        /// selection is the slot keyed in (0 when the product was picked otherwise; then its first
        /// slot is used). Clears GoBackToAllProducts, which the grid sets again after this call.
        /// </summary>
        public void SetProductInfo(CartItemViewModel item, int selection)
        {
            CartItem = item;
            this.selection = selection;
            GoBackToAllProducts = false;
            // Formatted with "c" in the current culture; under en-US a price of 1.5 shows as
            // "$1.50".
            PriceText = item.Product.Price.ToString("c");
            // When no image is found, the null-conditional leaves ProductImage null instead of
            // failing.
            ProductImage = ProductImageExtension.GetProductImage(item.Product.Code, ImageTypes.PRODUCT.ToString())?.GetProductImageSource();
        }

        private void ViewLoaded()
        {
            AddToCartText = languageService.GetValueToUpper("ADD_TO_CART");
            CloseText = languageService.GetValueToUpper("CLOSE_TEXT");
        }

        private void AddToCart()
        {
            // A slot chosen above 0 wins: a selection of 12 adds from slot 12. At 0 or below, it
            // uses the first value SlotNumbers enumerates, or 0 when that dictionary is empty.
            var slotNum = selection > 0 ? selection : CartItem.SlotNumbers.Values.FirstOrDefault();
            // The scanned barcode from the cart item is passed along; it may be null when the item
            // was not scanned.
            sessionService.GetActivity<iShoppingActivity>(true).AddItem(CartItem.Product, CartItem.ScannedBarcode, slotNum);
            // Closing after adding sends the user back the same way the Close button does.
            Close();
        }

        private void Close()
        {
            if (GoBackToAllProducts)
            {
                // The page is set before the message goes out, so the grid reopens on the page the
                // user left, not on its first page.
                SimpleIoc.Default.GetInstance<AllProductsViewModel>().SetCurrentPage(AllProductsIndex);
                MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage { UserControlType = typeof(AllProductsControl) }, "ViewAllProducts"));
            }
            else
            {
                // Reached when the dialog was opened from anywhere other than the grid, including
                // after SetProductInfo reset the flag.
                MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage(), "CloseProductInfo"));
            }
        }
    }
}
