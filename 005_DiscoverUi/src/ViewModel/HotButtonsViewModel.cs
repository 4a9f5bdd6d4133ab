/*
 * Builds the hot-button bar from the product table and adds a product to the shopping activity
 * when its button is pressed. On load it subscribes to the middleware's ProductUpdate event and
 * builds the list; each update rebuilds it on the UI dispatcher, and unload unsubscribes. After
 * each rebuild a HotButtonsVisible message reports whether any buttons exist. A press reads the
 * product and a planogram slot again from a new database context and passes them to the session's
 * iShoppingActivity.
 */
using ConfigurationService;
using DatabaseService;
using Discover.Ui.Activities;
using Discover.Ui.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using MiddlewareService;
using SessionService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// Hot-button bar: one button per product whose HotButton names a glyph. A press adds the
    /// product to the cart; the list reloads when the middleware updates products.
    /// </summary>
    public class HotButtonsViewModel : ViewModelBase
    {
        private iSessionService sessionService;
        private iMiddlewareService middlewareService;
        private iConfigurationService configurationService;
        /// <summary>
        /// Replaced as a whole on each reload, never changed in place, so the setter's
        /// PropertyChanged is the only signal the view gets.
        /// </summary>
        private List<HotButton> hotButtons;

        public ICommand SelectHotButtonCommand { get; private set; }
        public ICommand ViewLoadedCommand { get; private set; }
        public ICommand ViewUnloadedCommand { get; private set; }

        public List<HotButton> HotButtons
        {
            get { return hotButtons; }
            set { hotButtons = value; RaisePropertyChanged(nameof(HotButtons)); }
        }

        public HotButtonsViewModel(iSessionService sessionService, iMiddlewareService middlewareService, iConfigurationService configurationService)
        {
            this.sessionService = sessionService;
            this.middlewareService = middlewareService;
            this.configurationService = configurationService;
            SelectHotButtonCommand = new RelayCommand<HotButton>(SelectHotButton);
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
            ViewUnloadedCommand = new RelayCommand(ViewUnloaded);
        }

        private void ViewLoaded()
        {
            // Load and unload must stay paired. Each load adds one more handler, so a load without
            // an unload would make every update rebuild the list more than once.
            middlewareService.ProductUpdate += MiddlewareService_ProductUpdate;
            LoadHotButtons();
        }

        private void ViewUnloaded()
        {
            middlewareService.ProductUpdate -= MiddlewareService_ProductUpdate;
        }

        private void MiddlewareService_ProductUpdate(object sender, EventArgs e)
        {
            // Invoke runs LoadHotButtons on the UI thread and waits for it, so HotButtons and the
            // message are set where the bound view can use them, whatever thread raised the event.
            Application.Current.Dispatcher.Invoke(LoadHotButtons);
        }

        /// <summary>
        /// The bar's row is hidden while no product has a hot button.
        /// </summary>
        private void LoadHotButtons()
        {
            using (var db = new EfDbContext())
            {
                // Keeps products whose HotButton is neither null nor "" and orders them by name.
                // ToList runs the query before the indexed Select, which numbers the rows in
                // memory: Apple and Cola with glyphs get SortOrder 0 and 1.
                HotButtons = db.Products.Where(x => x.HotButton != null && x.HotButton != "").OrderBy(x => x.Name).ToList()
                    .Select((x, i) => new HotButton { ProductId = x.Id, ShortName = x.Name, GlyphiconName = x.HotButton, SortOrder = i }).ToList();
            }
            // With no qualifying products, Any() is false and the message carries Visible = false.
            MessengerInstance.Send(new NotificationMessage<HotButtonsVisible>(new HotButtonsVisible { Visible = HotButtons.Any() }, "HotButtonsVisible"));
        }

        /// <summary>
        /// Adds one of the product, from its first planogram slot (0 when it has none).
        /// </summary>
        private void SelectHotButton(HotButton hotButton)
        {
            // A null command parameter is ignored.
            if (hotButton == null) return;
            Product product;
            PlanogramSlot slot;
            using (var db = new EfDbContext())
            {
                product = db.Products.FirstOrDefault(x => x.Id == hotButton.ProductId);
                // Looks for a slot only when the product was found. With several slots for the
                // code, it takes whichever one FirstOrDefault returns first, since there is no
                // ordering.
                slot = product == null ? null : db.PlanogramSlots.FirstOrDefault(x => x.ProductCode == product.Code);
            }
            if (product != null)
            {
                // The barcode is null because a hot button has no scan, and the slot is 0 when no
                // slot row matched. A product deleted since the list was built adds nothing.
                sessionService.GetActivity<iShoppingActivity>(true).AddItem(product, null, slot?.SlotNum ?? 0);
            }
        }
    }
}
