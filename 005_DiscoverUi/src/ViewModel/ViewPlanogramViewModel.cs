/*
 * Shows a planogram one row at a time, with paging, a fill-to-par action and buttons to apply or
 * review pending planogram changes. ViewLoaded sets the localized texts and shows the loading
 * overlay. LoadSelections then resets to the first row, and LoadContent fetches pending selections
 * after a short delay and calls GetSelections. GetSelections is the single refresh point: it
 * reloads the planogram, rebuilds Selections for rows[currentRow], and recomputes the arrows,
 * pagination text and button column widths. Paging, filling, a ParRefillMessage notification and
 * applying changes all end by calling it again.
 */
using Discover.Ui.Extensions;
using Discover.Ui.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
    public class ViewPlanogramViewModel : ViewModelBase
    {
        private Visibility _leftVisibility;

        public ICommand LeftCommand { get; private set; }

        public ICommand RightCommand { get; private set; }

        public ICommand GoBackCommand { get; private set; }

        public ICommand FillRowCommand { get; private set; }

        public ICommand ApplyPOGCommand { get; private set; }

        public ICommand ViewPOGConflictsCommand { get; private set; }

        public ICommand ViewLoadedCommand { get; private set; }

        public ICommand ViewUnloadedCommand { get; private set; }

        public Visibility LeftVisibility
        {
            get
            {
                return _leftVisibility;
            }

            set
            {
                _leftVisibility = value;
                RaisePropertyChanged("LeftVisibility");
            }
        }

        private Visibility _rightVisibility;

        public Visibility RightVisibility
        {
            get
            {
                return _rightVisibility;
            }

            set
            {
                _rightVisibility = value;
                RaisePropertyChanged("RightVisibility");
            }
        }

        private Visibility _loadingDisplay;

        public Visibility LoadingDisplay
        {
            get
            {
                return _loadingDisplay;
            }

            set
            {
                _loadingDisplay = value;
                RaisePropertyChanged("LoadingDisplay");
            }
        }

        private Visibility _fillParVisibility;

        public Visibility FillParVisibility
        {
            get
            {
                return _fillParVisibility;
            }

            set
            {
                _fillParVisibility = value;
                RaisePropertyChanged("FillParVisibility");
            }
        }

        private Visibility _workingVisibility;

        public Visibility WorkingVisibility
        {
            get
            {
                return _workingVisibility;
            }

            set
            {
                _workingVisibility = value;
                RaisePropertyChanged("WorkingVisibility");
            }
        }

        /// <summary>
        /// Star widths work as show and hide for a button column: 0* gives the column no space, and
        /// 1* gives it a share of the remaining width.
        /// </summary>
        private GridLength _acceptPOGGrid;

        public GridLength AcceptPOGGrid
        {
            get
            {
                return _acceptPOGGrid;
            }

            set
            {
                _acceptPOGGrid = value;
                RaisePropertyChanged("AcceptPOGGrid");
            }
        }

        private GridLength _viewConflictsGrid;

        public GridLength ViewConflictsGrid
        {
            get
            {
                return _viewConflictsGrid;
            }

            set
            {
                _viewConflictsGrid = value;
                RaisePropertyChanged("ViewConflictsGrid");
            }
        }

        private GridLength _viewFillPar;

        public GridLength ViewFillPar
        {
            get
            {
                return _viewFillPar;
            }

            set
            {
                _viewFillPar = value;
                RaisePropertyChanged("ViewFillPar");
            }
        }

        private string _paginationText;

        public string PaginationText
        {
            get
            {
                return _paginationText;
            }

            set
            {
                _paginationText = value;
                RaisePropertyChanged("PaginationText");
            }
        }

        private string _goBackText;

        public string GoBackText
        {
            get
            {
                return _goBackText;
            }

            set
            {
                _goBackText = value;
                RaisePropertyChanged("GoBackText");
            }
        }

        private string _fillParRowText;

        public string FillParRowText
        {
            get
            {
                return _fillParRowText;
            }

            set
            {
                _fillParRowText = value;
                RaisePropertyChanged("FillParRowText");
            }
        }

        private string _workingText;

        public string WorkingText
        {
            get
            {
                return _workingText;
            }

            set
            {
                _workingText = value;
                RaisePropertyChanged("WorkingText");
            }
        }

        private string _parText;

        public string ParText
        {
            get
            {
                return _parText;
            }

            set
            {
                _parText = value;
                RaisePropertyChanged("ParText");
            }
        }

        private string _toFillText;

        public string ToFillText
        {
            get
            {
                return _toFillText;
            }

            set
            {
                _toFillText = value;
                RaisePropertyChanged("ToFillText");
            }
        }

        private string _applyPOGText;

        public string ApplyPOGText
        {
            get
            {
                return _applyPOGText;
            }

            set
            {
                _applyPOGText = value;
                RaisePropertyChanged("ApplyPOGText");
            }
        }

        private string _viewPOGConflictsText;

        public string ViewPOGConflictsText
        {
            get
            {
                return _viewPOGConflictsText;
            }

            set
            {
                _viewPOGConflictsText = value;
                RaisePropertyChanged("ViewPOGConflictsText");
            }
        }

        private string _loadingText;

        public string LoadingText
        {
            get
            {
                return _loadingText;
            }

            set
            {
                _loadingText = value;
                RaisePropertyChanged("LoadingText");
            }
        }

        private ObservableCollection<SelectionViewModel> selections;

        public ObservableCollection<SelectionViewModel> Selections
        {
            get
            {
                return selections;
            }

            set
            {
                selections = value;
                RaisePropertyChanged("Selections");
            }
        }

        /// <summary>
        /// Zero-based index into rows. Every read of rows[currentRow] needs it below rows.Count, so
        /// reloads reset it to 0 and paging keeps it within the list.
        /// </summary>
        private int currentRow = 0;

        /// <summary>
        /// One-based copy of currentRow for display, so index 2 shows as row 3.
        /// </summary>
        private int currentRowNumber;

        private int totalRows;

        /// <summary>
        /// Row identifiers from the current planogram in the order GetRows returns them, replaced
        /// on every GetSelections.
        /// </summary>
        List<int> rows = new List<int>();

        /// <summary>
        /// Pending planogram changes fetched by LoadContent. ApplyPOG accepts and saves them, and
        /// GetSelections reads them to decide which action buttons to show.
        /// </summary>
        private List<SelectionViewModel> PendingSelections = new List<SelectionViewModel>();

        private LanguageService.iLanguageService languageService;

        public ViewPlanogramViewModel(LanguageService.iLanguageService languageService)
        {
            this.languageService = languageService;
            LeftCommand = new RelayCommand(Left);
            RightCommand = new RelayCommand(Right);
            GoBackCommand = new RelayCommand(GoBack);
            ApplyPOGCommand = new RelayCommand(ApplyPOG);
            ViewPOGConflictsCommand = new RelayCommand(ViewPOGConflicts);
            FillRowCommand = new RelayCommand(FillRow);
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
            ViewUnloadedCommand = new RelayCommand(ViewUnloaded);

            Selections = new ObservableCollection<SelectionViewModel>();
            // While this instance is registered, any ParRefillMessage notification sent through
            // the messenger refreshes the current row.
            MessengerInstance.Register<NotificationMessage<ParRefillMessage>>(this, ParRefilled);
        }

        private void ViewLoaded()
        {
            // Texts are read on every load, so a language change shows the next time the view
            // loads.
            GoBackText = languageService.GetValueToUpper("GO_BACK");
            ApplyPOGText = languageService.GetValueToUpper("APPLY_POG");
            ViewPOGConflictsText = languageService.GetValueToUpper("RESOLVE_CONFLICTS");
            PaginationText = languageService.GetValueToUpper("LOADING");
            FillParRowText = languageService.GetValueToUpper("FILL_ROW_TO_PAR");
            ParText = languageService.GetValueToUpper("PAR");
            ToFillText = languageService.GetValueToUpper("TO_FILL");
            LoadingText = languageService.GetValueToUpper("LOADING_PLEASE_WAIT");

            // Starts with the overlay shown and every action column at zero width, and
            // GetSelections reveals whatever applies once data is in.
            LoadingDisplay = Visibility.Visible;
            AcceptPOGGrid = new GridLength(0, GridUnitType.Star);
            ViewConflictsGrid = new GridLength(0, GridUnitType.Star);
            ViewFillPar = new GridLength(0, GridUnitType.Star);
            WorkingVisibility = Visibility.Collapsed;
            LoadSelections();
        }

        private void ViewUnloaded()
        {
            // Coming back to the view starts again at the first row, and clearing drops the
            // previous row's items.
            currentRow = 0;
            Selections?.Clear();
        }

        /// <summary>
        /// Loads and displays planogram data
        /// </summary>
        public void LoadSelections()
        {
            currentRow = 0;
            LoadContent();
        }

        /// <summary>
        /// Display pending planogram data so that the controls have a chance to init. This is a stop gap fix, ideally we should not rely on control initialization.
        /// </summary>
        private async void LoadContent()
        {
            // ConfigureAwait(true) resumes on the UI thread, which the rest needs because it sets
            // bound properties and replaces Selections.
            await System.Threading.Tasks.Task.Delay(500).ConfigureAwait(true);
            PendingSelections = PlanogramExtension.GetPendingSelections(languageService);
            GetSelections();
        }

        private void Left()
        {
            // At the first row Left does not move but still clears and reloads, so it acts as a
            // refresh.
            if (currentRow > 0)
            {
                currentRow--;
            }

            Selections?.Clear();
            LoadingDisplay = Visibility.Visible;
            GetSelections();
        }

        private void Right()
        {
            // At the last row Right does nothing at all, unlike Left at the first row.
            if (currentRow < rows.Count() - 1)
            {
                currentRow++;
                Selections?.Clear();
                LoadingDisplay = Visibility.Visible;
                GetSelections();
            }
        }

        private void GoBack()
        {
            // No control type is given, so the GoBack notification text is what identifies this
            // request.
            MessengerInstance.Send(
                new NotificationMessage<DialogWindowMessage>(
                    new DialogWindowMessage { UserControlType = null },
                    "GoBack"));
        }

        private async void FillRow()
        {
            WorkingVisibility = Visibility.Visible;
            // Awaiting a short delay yields to the dispatcher, so the working overlay can render
            // before the fill loop runs on the UI thread.
            await System.Threading.Tasks.Task.Delay(250).ConfigureAwait(true);
            foreach (SelectionViewModel selection in Selections)
            {
                if (selection.Fillable())
                {
                    selection.Fill();
                }
            }

            // Reloading replaces Selections with new view models built from the current planogram,
            // so the shown values come from that data rather than from the objects just filled.
            GetSelections();
            WorkingVisibility = Visibility.Collapsed;
        }

        private void ParRefilled(NotificationMessage<ParRefillMessage> refill)
        {
            GetSelections();
        }

        private void ApplyPOG()
        {
            // Every pending selection is accepted before saving. LoadSelections then returns to
            // the first row and, after its delay, fetches pending selections again.
            PendingSelections.ForEach(x => x.Accept());
            PlanogramExtension.SavePlanogramChanges(PendingSelections);
            LoadSelections();
        }

        private void ViewPOGConflicts()
        {
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage { UserControlType = typeof(View.ResolveConflictsControl) }, "ResolveConflicts"));
        }

        private void GetSelections()
        {
            // The fill-par column and controls are reset first, so they reappear only when this
            // row calls for them.
            ViewFillPar = new GridLength(0, GridUnitType.Star);
            ViewConflictsGrid = new GridLength(0, GridUnitType.Star);
            FillParVisibility = Visibility.Collapsed;
            var planogram = PlanogramExtension.GetCurrentPlanogram();
            rows = PlanogramExtension.GetRows(planogram);
            if (planogram != null && planogram.Any())
            {
                // Keeps only slots whose row, taken from SlotNum, equals the current row
                // identifier, so with rows [1,2,3] and currentRow 1 only row-2 slots are shown. A
                // null or empty planogram leaves Selections as it was.
                Selections = new ObservableCollection<SelectionViewModel>(PlanogramExtension.GetSelections(planogram.Where(x => PlanogramExtension.GetRow(x.SlotNum) == rows[this.currentRow]).ToList(), this.languageService));
            }

            if (Selections != null && Selections.Any())
            {
                // Hidden rather than Collapsed keeps the arrow's space, so the layout does not
                // shift at either end.
                LeftVisibility = (this.currentRow > 0) ? Visibility.Visible : Visibility.Hidden;
                RightVisibility = (this.currentRow < (rows.Count() - 1)) ? Visibility.Visible : Visibility.Hidden;

                currentRowNumber = this.currentRow + 1;
                totalRows = rows.Count();

                // The localized format gets the one-based row and the row count: with currentRow 2
                // and 5 rows it receives 3 and 5.
                PaginationText = string.Format(this.languageService.GetValueToUpper("PAGINATION_TEXT"), currentRowNumber, totalRows);

                foreach (SelectionViewModel selection in Selections)
                {
                    if (selection.Fillable())
                    {
                        // A single fillable selection is enough to show the fill-par column.
                        ViewFillPar = new GridLength(1, GridUnitType.Star);
                    }
                }
            }
            else
            {
                LeftVisibility = Visibility.Collapsed;
                RightVisibility = Visibility.Collapsed;
                PaginationText = string.Empty;
            }

            // Any selection with something to fill shows the fill-par controls, but the conflicts
            // width set here is overwritten just below.
            if (Selections.Any(x => x.ToFillValue > 0))
            {
                ViewConflictsGrid = new GridLength(1, GridUnitType.Star);
                FillParVisibility = Visibility.Visible;
            }

            AcceptPOGGrid = new GridLength(0, GridUnitType.Star);
            // Both columns are recomputed from pending selections alone, whatever was set above.
            ViewConflictsGrid = new GridLength(0, GridUnitType.Star);

            if (PendingSelections != null)
            {
                // Apply shows when any pending selection exists. Conflicts also show when a
                // pending product code differs from the current one, and a null current selection
                // with a pending code set counts as different.
                if (PendingSelections.Any(x => x.PendingSelection != null))
                {
                    AcceptPOGGrid = new GridLength(1, GridUnitType.Star);
                    if (PendingSelections.Any(x => x.CurrentSelection?.ProductCode != x.PendingSelection?.ProductCode))
                    {
                        ViewConflictsGrid = new GridLength(1, GridUnitType.Star);
                    }
                }
            }

            // The overlay is hidden on every path through this method.
            LoadingDisplay = Visibility.Collapsed;
        }
    }
}
