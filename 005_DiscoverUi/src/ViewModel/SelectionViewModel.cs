/*
 * Drives a screen that compares the planogram slot in use (the Current* members) with a proposed
 * one (the Pending* members) and offers a refill of the current slot. Callers set CurrentSelection
 * and PendingSelection, then call Fillable. Fillable rebuilds the par and fill texts from those
 * slots and the language service and returns whether there is stock to fill. Accept promotes the
 * pending slot to current. FillCommand waits half a second, then Fill stamps the slot's fill date
 * in the database and in memory and broadcasts a "Refilled" message.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading.Tasks;
using Discover.Ui.Model;
using ConfigurationService;
using DatabaseService;
using LanguageService;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Ioc;



namespace Discover.Ui.ViewModel
{
    public class SelectionViewModel : ViewModelBase
    {
        #region members
        /// <summary>
        /// Slot shown as in use; Fillable reads its Par, FillDate and inventory, and Fill matches
        /// database rows on its Id, so it must be set before FillCommand runs.
        /// </summary>
        PlanogramSlot _currentSelection;
        Product _currentProduct;
        ImageSource _currentProductImage;
        /// <summary>
        /// Amount reported by CheckInventory for CurrentSelection; it is stored as is, while only
        /// the displayed CurrentSelectionParFillText is capped at Par.
        /// </summary>
        int _toFillValue;
        Visibility _currentImageAvailable;
        Visibility _displayCurrentProductName;
        Visibility _fillVisibility;
        /// <summary>
        /// Width of the par/fill column: 0 star hides it and 1 star shows it; it changes together
        /// with FillVisibility.
        /// </summary>
        GridLength _parColumnWidth;

        string _currentSelectionID;
        string _currentSelectionPrice;
        string _currentSelectionParFillText;
        string _currentSelectionParText;
        string _fillText;
        string _filledText;
        string _filledDateText;

        /// <summary>
        /// Proposed slot that the Pending* members describe; it becomes CurrentSelection only
        /// through Accept.
        /// </summary>
        PlanogramSlot _pendingSelection;
        Product _pendingProduct;
        ImageSource _pendingProductImage;
        Visibility _pendingImageAvailable;
        Visibility _displayPendingProductName;

        string _pendingSelectionID;
        string _pendingSelectionPrice;
        string _pendingSelectionParText;

        /// <summary>
        /// Set true by both Accept and Reject, so it records that an answer was given, not which
        /// one.
        /// </summary>
        bool _accepted;

        LanguageService.iLanguageService languageService;

        /// <summary>
        /// Upper-cased TO_FILL label, read once in the constructor and used as the prefix of every
        /// CurrentSelectionParFillText.
        /// </summary>
        string toFillText;
        #endregion

        #region properties
        public ICommand AcceptPendingCommand { get; private set; }
        public ICommand FillCommand { get; private set; }

        public PlanogramSlot CurrentSelection
        {
            get { return _currentSelection; }
            set { _currentSelection = value; RaisePropertyChanged("CurrentSelection"); }
        }

        public Product CurrentProduct
        {
            get { return _currentProduct; }
            set { _currentProduct = value; RaisePropertyChanged("CurrentProduct"); }
        }

        public ImageSource CurrentProductImage
        {
            get { return _currentProductImage; }
            set { _currentProductImage = value; RaisePropertyChanged("CurrentProductImage"); }
        }

        public int ToFillValue
        {
            get { return _toFillValue; }
            set { _toFillValue = value; RaisePropertyChanged("ToFillValue"); }
        }

        public Visibility CurrentImageAvailable
        {
            get { return _currentImageAvailable; }
            set { _currentImageAvailable = value; RaisePropertyChanged("CurrentImageAvailable"); }
        }

        public Visibility DisplayCurrentProductName
        {
            get { return _displayCurrentProductName; }
            set { _displayCurrentProductName = value; RaisePropertyChanged("DisplayCurrentProductName"); }
        }

        public Visibility FillVisibility
        {
            get { return _fillVisibility; }
            set { _fillVisibility = value; RaisePropertyChanged("FillVisibility"); }
        }

        public GridLength ParColumnWidth
        {
            get { return _parColumnWidth; }
            set { _parColumnWidth = value; RaisePropertyChanged("ParColumnWidth"); }
        }

        public string CurrentSelectionID
        {
            get { return _currentSelectionID; }
            set { _currentSelectionID = value; }
        }

        public string CurrentSelectionPrice
        {
            get { return _currentSelectionPrice; }
            set { _currentSelectionPrice = value; RaisePropertyChanged("CurrentSelectionPrice"); }
        }

        public string CurrentSelectionParFillText
        {
            get { return _currentSelectionParFillText; }
            set { _currentSelectionParFillText = value; RaisePropertyChanged("CurrentSelectionParFillText"); }
        }

        public string CurrentSelectionParText
        {
            get { return _currentSelectionParText; }
            set { _currentSelectionParText = value; RaisePropertyChanged("CurrentSelectionParText"); }
        }

        public string FillText
        {
            get { return _fillText; }
            set { _fillText = value; RaisePropertyChanged("FillText"); }
        }

        public string FilledText
        {
            get { return _filledText; }
            set { _filledText = value; RaisePropertyChanged("FilledText"); }
        }

        public string FilledDateText
        {
            get { return _filledDateText; }
            set { _filledDateText = value; RaisePropertyChanged("FilledDateText"); }
        }

        public PlanogramSlot PendingSelection
        {
            get { return _pendingSelection; }
            set { _pendingSelection = value; RaisePropertyChanged("PendingSelection"); }
        }

        public Product PendingProduct
        {
            get { return _pendingProduct; }
            set { _pendingProduct = value; RaisePropertyChanged("PendingProduct"); }
        }

        public ImageSource PendingProductImage
        {
            get { return _pendingProductImage; }
            set { _pendingProductImage = value; RaisePropertyChanged("PendingProductImage"); }
        }

        public Visibility PendingImageAvailable
        {
            get { return _pendingImageAvailable; }
            set { _pendingImageAvailable = value; RaisePropertyChanged("PendingImageAvailable"); }
        }

        public Visibility DisplayPendingProductName
        {
            get { return _displayPendingProductName; }
            set { _displayPendingProductName = value; RaisePropertyChanged("DisplayPendingProductName"); }
        }

        public string PendingSelectionID
        {
            get { return _pendingSelectionID; }
            set { _pendingSelectionID = value; RaisePropertyChanged("PendingSelectionID"); }
        }

        public string PendingSelectionPrice
        {
            get { return _pendingSelectionPrice; }
            set { _pendingSelectionPrice = value; RaisePropertyChanged("PendingSelectionPrice"); }
        }

        public string PendingSelectionParText
        {
            get { return _pendingSelectionParText; }
            set { _pendingSelectionParText = value; RaisePropertyChanged("PendingSelectionParText"); }
        }
        public bool Accepted
        {
            get { return _accepted; }
            set { _accepted = value; }
        }
        #endregion

        #region methods
        /// <summary>
        /// The language service must be non-null, since the initial labels are read from it here;
        /// the fill column starts hidden and the fill text shows zero until Fillable runs.
        /// </summary>
        public SelectionViewModel(LanguageService.iLanguageService lngSvc)
        {
            this.languageService = lngSvc;
            AcceptPendingCommand = new RelayCommand(Accept);
            FillCommand = new RelayCommand(DoFill);         

            //Inits
            Accepted = false;
            toFillText = languageService.GetValueToUpper("TO_FILL");
            FillText = languageService.GetValueToUpper("FILL");
            ParColumnWidth = new GridLength(0.0, GridUnitType.Star);
            FillVisibility = Visibility.Collapsed;
            CurrentSelectionParFillText = toFillText + " 0";
        }

        /// <summary>
        /// Each call first resets the column to hidden and the fill text to zero, then rebuilds
        /// every par and fill text, so it can run again after either selection changes; a null slot
        /// shows "N/A".
        /// </summary>
        public bool Fillable()
        {
            bool fillable = false;
            ParColumnWidth = new GridLength(0.0, GridUnitType.Star);
            FillVisibility = Visibility.Collapsed;

            string currentPar = CurrentSelection == null ? "N/A" : CurrentSelection.Par.ToString();
            string pendingPar = PendingSelection == null ? "N/A" : PendingSelection.Par.ToString();

            CurrentSelectionParText = languageService.GetValueToUpper("PAR") + " " + currentPar;
            PendingSelectionParText = languageService.GetValueToUpper("PAR") + " " + pendingPar;
            CurrentSelectionParFillText = toFillText + " 0";

            FilledText = languageService.GetValueToUpper("FILLED");
            // Uses the short date and short time patterns of the current culture.
            FilledDateText = CurrentSelection == null ? "N/A" : CurrentSelection.FillDate.ToShortDateString() + " " + CurrentSelection.FillDate.ToShortTimeString();

            // Like the texts above, a null CurrentSelection is handled; it leaves nothing to
            // fill.
            ToFillValue = CurrentSelection == null ? 0 : CurrentSelection.CheckInventory(false).ToFillValue;
            if (ToFillValue > 0)
            {
                FillVisibility = Visibility.Visible;
                ParColumnWidth = new GridLength(1.0, GridUnitType.Star);
                fillable = true;

                // The displayed amount is capped at Par: with Par 10, a ToFillValue of 12 shows
                // the label followed by 10, while 4 shows 4; ToFillValue itself stays 12.
                if (ToFillValue > CurrentSelection.Par)
                {
                    CurrentSelectionParFillText = string.Format("{0} {1}", toFillText, CurrentSelection.Par);
                }
                else
                {
                    CurrentSelectionParFillText = string.Format("{0} {1}", toFillText, ToFillValue);
                }
            }
            return fillable;
        }

        public void Accept()
        {
            // A null pending slot leaves CurrentSelection unchanged, but Accepted is still set.
            if (PendingSelection != null)
            {
                CurrentSelection = PendingSelection;
            }
            Accepted = true;
        }
        public void Reject()
        {
            Accepted = true;
        }

        /// <summary>
        /// Waits 500 ms before Fill; as an async void method the command returns at once, and Fill
        /// runs later on the captured synchronization context.
        /// </summary>
        private async void DoFill()
        {
            await Task.Delay(500);
            Fill();
        }

        public void Fill()
        {
            // Each call opens and disposes its own context; every row whose Id equals
            // CurrentSelection.Id gets the current UTC time, and SaveChanges writes them, so
            // CurrentSelection must be non-null here.
            using (var ctx = new EfDbContext())
            {
                ctx.PlanogramSlots
                    .Where(x => x.Id == CurrentSelection.Id)
                    .ToList()
                    .ForEach(x => x.FillDate = DateTime.UtcNow)
                ;
                ctx.SaveChanges();
            }
            // The in-memory slot gets local time, which FilledDateText shows on the next Fillable
            // call.
            CurrentSelection.FillDate = DateTime.Now;
            // Sent only after the database save, under the "Refilled" token, carrying a new
            // ParRefillMessage.
            MessengerInstance.Send(new NotificationMessage<ParRefillMessage>(new ParRefillMessage(),"Refilled"));
        }
        #endregion
    }
}
