/*
 * Shows the products placed in planogram slots as a grid of images, nine per page, with left and
 * right paging and a page counter. Each load runs LoadProductImages, which queries the database
 * for the matching product images, computes the page bounds and arrow visibility, and rebuilds
 * GridProductImages with one GridProductImageViewModel per image. A caller can choose the starting
 * page with SetCurrentPage before the view loads; that choice is consumed by the next load and
 * then cleared. The arrow commands move currentPage and reload, while ViewCart and HideDialog
 * close the dialog through messenger notifications.
 */
using Discover.Ui.Activities;
using Discover.Ui.Model;
using Discover.Ui.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using NLog;
using ShoppingCartService;
using System;
using System.Windows;
using System.Windows.Input;
using ConfigurationService;
using DatabaseService;
using Discover.Ui.Extensions;
using System.Data.Entity;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Media;

namespace Discover.Ui.ViewModel
{
    public class AllProductsViewModel : ViewModelBase
    {
        public ICommand ViewCartCommand { get; private set; }
        public ICommand CloseCommand { get; private set; }
        public ICommand LeftCommand { get; private set; }
        public ICommand RightCommand { get; private set; }
        public ICommand ViewLoadedCommand { get; private set; }
        public ICommand ViewUnloadedCommand { get; private set; }
        public Visibility LeftVisibility
        {
            get { return _leftVisibility; }
            set
            {
                _leftVisibility = value;
                this.RaisePropertyChanged(nameof(this.LeftVisibility));
            }
        }
        public Visibility RightVisibility
        {
            get { return _rightVisibility; }
            set
            {
                _rightVisibility = value;
                this.RaisePropertyChanged(nameof(this.RightVisibility));
            }
        }
        public int CurrentPageNumber
        {
            get { return _currentPageNumber; }
            set
            {
                _currentPageNumber = value;
                this.RaisePropertyChanged(nameof(this.CurrentPageNumber));
            }
        }
        public int TotalPageNumber
        {
            get { return _totalPageNumber; }
            set
            {
                _totalPageNumber = value;
                this.RaisePropertyChanged(nameof(this.TotalPageNumber));
            }
        }
        public string PaginationText
        {
            get { return _paginationText; }
            set
            {
                _paginationText = value;
                this.RaisePropertyChanged(nameof(this.PaginationText));
            }
        }
        public string CloseText
        {
            get { return _closeText; }
            set
            {
                _closeText = value;
                this.RaisePropertyChanged(nameof(this.CloseText));
            }
        }
        public ObservableCollection<GridProductImageViewModel> GridProductImages
        {
            get { return gridProductImages; }
            set
            {
                gridProductImages = value;
                this.RaisePropertyChanged(nameof(this.GridProductImages));
            }
        }
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private Visibility _leftVisibility;
        private Visibility _rightVisibility;
        private int _currentPageNumber;
        private int _totalPageNumber;
        private string _paginationText;
        private string _closeText;
        private ObservableCollection<GridProductImageViewModel> gridProductImages;
        /// <summary>
        /// Zero-based page index used to compute the skip count; CurrentPageNumber shows it plus
        /// one.
        /// </summary>
        private int currentPage;
        /// <summary>
        /// Starting page from SetCurrentPage; only a value above 0 is used, and LoadProductImages
        /// sets it back to 0 at its end.
        /// </summary>
        private int pageOverride;
        private ShoppingCartService.iShoppingCartService shoppingCartService;
        private LanguageService.iLanguageService languageService;
        private ConfigurationService.iConfigurationService configurationService;
        public AllProductsViewModel(
            iShoppingCartService shoppingCartService,
            iLanguageService languageService,
            iConfigurationService configurationService
        ) {
            this.shoppingCartService = shoppingCartService;
            this.languageService = languageService;
            this.configurationService = configurationService;

            this.ViewCartCommand = new RelayCommand(ViewCart);
            this.CloseCommand = new RelayCommand(HideDialog);
            this.LeftCommand = new RelayCommand(IndexLeft);
            this.RightCommand = new RelayCommand(IndexRight);
            this.ViewLoadedCommand = new RelayCommand(ViewLoaded);
            this.ViewUnloadedCommand = new RelayCommand(ViewUnloaded);

            // The close label is looked up once here, not on each load.
            this.CloseText = this.languageService.GetValueToUpper("CLOSE_TEXT");
            this.GridProductImages = new ObservableCollection<GridProductImageViewModel>();
        }

        private void ViewLoaded()
        {
            // Both arrows start visible, and LoadProductImages then sets them from the page
            // bounds.
            this.RightVisibility = this.LeftVisibility = Visibility.Visible;
            this.currentPage = this.pageOverride > 0 ? this.pageOverride : 0;
            // The subscription is removed in ViewUnloaded; the two must stay paired so that each
            // collection change raises one notification.
            this.GridProductImages.CollectionChanged += this.GridProductImages_CollectionChanged; ;
            this.LoadProductImages();
        }

        private void ViewUnloaded()
        {
            this.GridProductImages.CollectionChanged -= this.GridProductImages_CollectionChanged;
        }

        public void SetCurrentPage(int index)
        {
            this.pageOverride = index;
        }

        /// <summary>
        /// Raises a change for GridProductImages on every Clear and Add, so bindings to the
        /// collection property refresh as the grid is rebuilt.
        /// </summary>
        private void GridProductImages_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(this.GridProductImages));
        }
        private void LoadProductImages()
        {
            bool isDarkTheme = false;
            Visibility showPrice = Visibility.Visible;
            // Only the Black theme counts as dark; when the setting is missing, the default Blue
            // is used.
            if (this.configurationService.GetValue<themeTypes>(SettingNames.THEME, themeTypes.Blue) == themeTypes.Black)
            {
                isDarkTheme = true;
            }

            try
            {
                // A new context is created per load, and the images, products and slots are all
                // read inside this using block.
                using (EfDbContext db = new EfDbContext())
                {
                    this.GridProductImages.Clear();

                    // Codes of products that occupy at least one planogram slot; a product in
                    // several slots appears once per slot, which does not affect the Contains
                    // checks below.
                    List<string> productCodes = db.Products.Join(
                        db.PlanogramSlots,
                        p => p.Code,
                        s => s.ProductCode,
                        (p, s) => p.Code
                    ).ToList();

                    // Counts product-type images for slotted products; this count drives the
                    // paging and the skip and take sizes.
                    int imageCount = db.ProductImages.Where(x => x.ImageType == ImageTypes.PRODUCT.ToString() && productCodes.Contains(x.ProductCode)).Select(x => x.Id).Count();

                    // The index resets to the first page when it is negative or when currentPage +
                    // 1 reaches the image count; for example, with 3 images a page index of 2
                    // resets to 0.
                    if (this.currentPage + 1 >= imageCount || this.currentPage < 0)
                    {
                        this.currentPage = 0;
                    }

                    this.LeftVisibility = this.currentPage > 0 ? Visibility.Visible : Visibility.Hidden;
                    // With 20 images, page 0 has 9 < 20, so the right arrow shows, while page 2
                    // has 27 < 20 false, so it hides; the left arrow shows on every page after the
                    // first.
                    this.RightVisibility = ((this.currentPage + 1) * 9) < imageCount ? Visibility.Visible : Visibility.Hidden;
                    this.CurrentPageNumber = this.currentPage + 1;
                    // Rounds up to whole pages: 20 images give 20 / 9 = 2 with remainder 2, so
                    // TotalPageNumber becomes 3 and the text reads, for example, "1 / 3".
                    this.TotalPageNumber = imageCount / 9;
                    if (imageCount % 9 != 0)
                    {
                        this.TotalPageNumber++;
                    }
                    this.PaginationText = string.Format("{0} / {1}", this.CurrentPageNumber, this.TotalPageNumber);

                    if (imageCount > 0)
                    {

                        int skipItems;
                        int takeItems;
                        if (this.currentPage * 9 < imageCount)
                        {
                            // In the normal case with 20 images, page 1 skips 9 and asks for 9;
                            // Take returns fewer when the last page is short.
                            skipItems = this.currentPage * 9;
                            takeItems = imageCount > 9 ? 9 : imageCount;

                        }
                        else
                        {
                            // When the page starts past the last image, the final partial page is
                            // shown instead: with 20 images, this skips 18 and takes 2.
                            skipItems = (imageCount / 9) * 9;
                            takeItems = imageCount % 9;
                        }
                        // Images are joined to their products and ordered by product name, so the
                        // paging order follows product names.
                        List<ProductImage> productImages = db.ProductImages.Join(
                            db.Products,
                            pi => pi.ProductCode,
                            pd => pd.Code,
                            (pi, pd) => new { pi, pd }
                            ).Where(
                                h => h.pi.ImageType == ImageTypes.PRODUCT.ToString() &&
                                productCodes.Contains(h.pi.ProductCode)).OrderBy(h => h.pd.Name
                            )
                            .Select(h => h.pi).Skip(skipItems).Take(takeItems
                        ).ToList();

                        if (productImages != null && productImages.Any())
                        {
                            foreach (ProductImage pi in productImages)
                            {
                                ImageSource productSource = pi.GetProductImageSource();

                                // Each image's product and slots are read again per item, and
                                // images whose product code finds no product are left out of the
                                // grid.
                                Product product = db.Products.Where(x => x.Code == pi.ProductCode).FirstOrDefault();
                                if (product != null)
                                {
                                    List<PlanogramSlot> slots = db.PlanogramSlots.Where(ps => ps.ProductCode == product.Code).ToList();
                                    // In the dark theme, a product priced at zero or less has its
                                    // price collapsed; showPrice is set again for every product,
                                    // so one product's setting does not carry to the next.
                                    if (isDarkTheme && product.Price <= 0.00m)
                                    {
                                        showPrice = Visibility.Collapsed;
                                    }
                                    else
                                    {
                                        showPrice = Visibility.Visible;
                                    }
                                    // Each grid item receives the current page index along with
                                    // the image, thumbnail, product and slot list.
                                    this.GridProductImages.Add(
                                        new GridProductImageViewModel(this.shoppingCartService, true, this.currentPage)
                                        {
                                            ProductImageInfo = pi,
                                            ProductThumbnail = productSource == null ? null : productSource,
                                            ProductInfo = product,
                                            SlotNums = slots,
                                            ShowPrice = showPrice
                                        }
                                    );
                                }
                            }
                        }
                    }
                    else
                    {
                        // Replaces the "x / y" text set above when there are no images.
                        this.PaginationText = "NO PRODUCTS TO DISPLAY";

                    }
                }

            } catch (Exception ex)
            {
            // Any failure in the database work is logged and swallowed, and the grid keeps
            // whatever was added before the exception.
            logger.Error(ex,"An exception was thrown while attempting to load thumbnails");
            }
            // Runs even after an exception, so a page chosen by SetCurrentPage applies to only one
            // load.
            this.pageOverride = 0;

        }

        private void IndexLeft()
        {
            // Stays at page 0 at the lower bound but still reloads.
            if (this.currentPage > 0)
            {
                this.currentPage--;
            }
            LoadProductImages();

        }

        private void IndexRight()
        {
            // There is no upper bound here; LoadProductImages handles an index past the end.
            this.currentPage++;
            LoadProductImages();
        }

        private void ViewCart()
        {
            // Asks for the shopping cart view first, then closes this dialog with the
            // CloseAllProducts message.
            MessengerInstance.Send(
                new NotificationMessage<ProductInfoMessage>(
                    new ProductInfoMessage
                    {
                        UserControlType = typeof(ShoppingCartControl)
                    }, "ViewShoppingCart"));
            MessengerInstance.Send(
                new NotificationMessage<DialogWindowMessage>(
                    new DialogWindowMessage
                {
                    UserControlType = null //close message; this hides the dialog
                }, "CloseAllProducts"));
        }

        private void HideDialog()
        {
            MessengerInstance.Send(
                new NotificationMessage<DialogWindowMessage>(
                    new DialogWindowMessage
                    {
                        UserControlType = null //close message; this hides the dialog
                    }, "CloseAllProducts"));
        }
    }
}
