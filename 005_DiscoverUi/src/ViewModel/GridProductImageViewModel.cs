/*
 * Backs one product tile in a product grid and, when the tile is chosen, opens the product info
 * dialog for that product. The owner sets the visibility, product, image, thumbnail and slot
 * properties, and each setter raises a change notification for binding. SelectProductCommand finds
 * the product's cart entry or builds a new one-unit entry with the tile's slot map. It loads that
 * entry into the shared ProductInfoViewModel, along with the navigation values given to the
 * constructor, and then sends the ShowProductInfo message.
 */
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using System.Windows.Media;
using ShoppingCartService;
using GalaSoft.MvvmLight.Ioc;
using Discover.Ui.Model;
using Discover.Ui.View;
using DatabaseService;
using Product = DatabaseService.Product;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;

namespace Discover.Ui.ViewModel
{
    public class GridProductImageViewModel : ViewModelBase
    {
        #region Constructors
        private Visibility _showProduct;
        private Visibility _showPrice;
        private Product _productInfo;
        private ProductImage _productImageInfo;
        private ImageSource _productThumbnail;
        /// <summary>
        /// Slots of the tile's product; SelectProduct iterates it, so it must be non-null whenever
        /// a non-null product is selected.
        /// </summary>
        private List<PlanogramSlot> _slotNums;

        private iShoppingCartService shoppingCartService;
        /// <summary>
        /// Kept only to be copied onto ProductInfoViewModel on every selection.
        /// </summary>
        private bool _goBackToAllProducts;
        private int _allProductsIndex;

        public ICommand SelectProductCommand { get; private set; }
        public Visibility ShowProduct
        {
            get { return _showProduct; }
            set
            {
                _showProduct = value;
                RaisePropertyChanged("ShowProduct");
            }
        }
        public Visibility ShowPrice
        {
            get { return _showPrice; }
            set
            {
                _showPrice = value;
                RaisePropertyChanged("ShowPrice");
            }
        }
        public Product ProductInfo
        {
            get { return _productInfo; }
            set
            {
                _productInfo = value;
                RaisePropertyChanged("ProductInfo");
            }
        }
        public ProductImage ProductImageInfo
        {
            get { return _productImageInfo; }
            set
            {
                _productImageInfo = value;
                RaisePropertyChanged("ProductImageInfo");
            }
        }
        public ImageSource ProductThumbnail
        {
            get { return _productThumbnail; }
            set
            {
                _productThumbnail = value;
                RaisePropertyChanged("ProductThumbnail");
            }
        }

        public List<PlanogramSlot> SlotNums
        {
            get { return _slotNums; }
            set
            {
                _slotNums = value;
                RaisePropertyChanged("SlotNums");
            }
        }

        public GridProductImageViewModel(iShoppingCartService shoppingCartService, bool goBackToAllProducts = false, int allProductsIndex = 0)
        {
            this.shoppingCartService = shoppingCartService;
            _goBackToAllProducts = goBackToAllProducts;
            _allProductsIndex = allProductsIndex;

            SelectProductCommand = new RelayCommand<Product>(SelectProduct);

        }


        #endregion

        #region Events
        private void SelectProduct(Product selectedProduct)
        {
            ShoppingCartItem shoppingCartItem;
            Dictionary<int, int> slotNumbers = new Dictionary<int, int>();
            // A null command parameter does nothing, and no dialog is opened.
            if (selectedProduct != null)
            {
                // Cart entries are matched by product Id, so a product already in the cart reuses
                // its existing entry with its current quantity and its own slot map.
                shoppingCartItem = shoppingCartService.ShoppingCart.Where(x => x.Product.Id == selectedProduct.Id).FirstOrDefault();

                foreach (var slot in SlotNums)
                {
                    // Maps slot Id to slot number; Dictionary.Add throws if two slots share an Id.
                    slotNumbers.Add(slot.Id, slot.SlotNum);
                }

                // Only a new entry gets the map built above; it starts at one unit and is not
                // added to the cart in this method.
                if (shoppingCartItem == null)
                {
                    shoppingCartItem = new ShoppingCartItem()
                    {
                        Product = selectedProduct,
                        Quantity = 1,
                        ScannedBarcode = selectedProduct.Barcodes,
                        SlotNumbers = slotNumbers,
                    };
                }
                var currentCartItem = new CartItemViewModel(shoppingCartItem, shoppingCartItem.SlotNumbers);
                // ProductInfoViewModel is a shared container instance, so its state is overwritten
                // on each selection before the dialog is requested.
                ProductInfoViewModel productInfo = SimpleIoc.Default.GetInstance<ProductInfoViewModel>();
                productInfo.SetProductInfo(currentCartItem, 0);
                productInfo.GoBackToAllProducts = _goBackToAllProducts;
                productInfo.AllProductsIndex = _allProductsIndex;

                // The info dialog is requested with a 30000 ms timeout named ProductInfo.
                MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>
                      (new DialogWindowMessage { UserControlType = typeof(ProductInfoControl), DialogTimeout = new DialogTimeoutMessage() { Name = "ProductInfo", Timeout = 30000 } }, "ShowProductInfo"));
            }
        }
        #endregion
    }
}
