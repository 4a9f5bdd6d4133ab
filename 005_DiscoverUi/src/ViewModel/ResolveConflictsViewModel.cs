/*
 * Walks the user one at a time through the planogram selections whose pending change is not yet
 * accepted, showing the current and pending product side by side. LoadSelections pulls the pending
 * selections from PlanogramExtension when the view loads and shows the first unaccepted one. The
 * left and right commands move a zero-based page index, and GetNextConflict then recomputes the
 * unaccepted list, clamps the index and refreshes the pagination text and arrow visibilities.
 * Accept and Reject act on the shown selection before moving on. When no unaccepted selection
 * remains, or accept all is pressed, the selections are saved and the planogram view is shown
 * again.
 */
using Discover.Ui.Extensions;
using Discover.Ui.Lib;
using Discover.Ui.Model;
using Discover.Ui.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// Holds the whole selection list in Selections and the one on screen in CurrentConflict.
    /// Paging state lives in currentPage, which the navigation commands change, and in
    /// currentPageNumber and totalPages, which are recomputed from it.
    /// </summary>
    public class ResolveConflictsViewModel : ViewModelBase
    {
        #region Public Members
        /// <summary>
        /// Commands bound to the view's navigation and decision buttons; each is wired to a private
        /// method in the constructor, with CancelCommand mapped to Exit.
        /// </summary>
        public ICommand LeftCommand { get; private set; }

        public ICommand RightCommand { get; private set; }

        public ICommand AcceptCommand { get; private set; }

        public ICommand RejectCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public ICommand AcceptAllCommand { get; private set; }

        public ICommand ViewLoadedCommand { get; private set; }

        /// <summary>
        /// Left and right arrow visibility; Hidden rather than Collapsed keeps the arrows' layout
        /// space when they are not shown.
        /// </summary>
        private Visibility _leftVisibility;

        public Visibility LeftVisibility
        {
            get { return _leftVisibility; }
            set
            {
                _leftVisibility = value;
                RaisePropertyChanged(nameof(LeftVisibility));
            }
        }

        private Visibility _rightVisibility;

        public Visibility RightVisibility
        {
            get { return _rightVisibility; }
            set
            {
                _rightVisibility = value;
                RaisePropertyChanged(nameof(RightVisibility));
            }
        }

        /// <summary>
        /// Flags shown when the current or pending side has no product; the left one becomes
        /// Collapsed when a product exists, the right one Hidden.
        /// </summary>
        private Visibility _leftProductUnavailable;

        public Visibility LeftProductUnavailable
        {
            get { return _leftProductUnavailable; }
            set
            {
                _leftProductUnavailable = value;
                RaisePropertyChanged(nameof(LeftProductUnavailable));
            }
        }
        private Visibility _rightProductUnavailable;

        public Visibility RightProductUnavailable
        {
            get { return _rightProductUnavailable; }
            set
            {
                _rightProductUnavailable = value;
                RaisePropertyChanged(nameof(RightProductUnavailable));
            }
        }
        /// <summary>
        /// Page label built from the PAGINATION_TEXT format with the one-based page number and the
        /// count of unaccepted selections.
        /// </summary>
        private string _paginationText;

        public string PaginationText
        {
            get { return _paginationText; }
            set
            {
                _paginationText = value;
                RaisePropertyChanged(nameof(PaginationText));
            }
        }

        private string _selectionText;

        public string SelectionText
        {
            get { return _selectionText; }
            set
            {
                _selectionText = value;
                RaisePropertyChanged(nameof(SelectionText));
            }
        }
        private string _currentText;

        public string CurrentText
        {
            get { return _currentText; }
            set
            {
                _currentText = value;
                RaisePropertyChanged(nameof(CurrentText));
            }
        }
        private string _pendingText;

        public string PendingText
        {
            get { return _pendingText; }
            set
            {
                _pendingText = value;
                RaisePropertyChanged(nameof(PendingText));
            }
        }

        private string _noProductText;

        public string NoProductText
        {
            get { return _noProductText; }
            set
            {
                _noProductText = value;
                RaisePropertyChanged(nameof(NoProductText));
            }
        }
        private string _acceptText;

        public string AcceptText
        {
            get { return _acceptText; }
            set
            {
                _acceptText = value;
                RaisePropertyChanged(nameof(AcceptText));
            }
        }
        private string _acceptAllText;

        public string AcceptAllText
        {
            get { return _acceptAllText; }
            set
            {
                _acceptAllText = value;
                RaisePropertyChanged(nameof(AcceptAllText));
            }
        }
        private string _rejectText;

        public string RejectText
        {
            get { return _rejectText; }
            set
            {
                _rejectText = value;
                RaisePropertyChanged(nameof(RejectText));
            }
        }

        private string _cancelText;

        public string CancelText
        {
            get { return _cancelText; }
            set
            {
                _cancelText = value;
                RaisePropertyChanged(nameof(CancelText));
            }
        }

        /// <summary>
        /// All selections returned by PlanogramExtension, accepted or not; paging always works on
        /// the subset whose Accepted flag is false.
        /// </summary>
        private List<SelectionViewModel> _selections;

        public List<SelectionViewModel> Selections
        {
            get { return _selections; }
            set
            {
                _selections = value;
                RaisePropertyChanged(nameof(Selections));
            }
        }

        /// <summary>
        /// The selection on screen; it is always taken from the unaccepted subset, and Accept and
        /// Reject find it in Selections by reference.
        /// </summary>
        private SelectionViewModel _currentConflict;

        public SelectionViewModel CurrentConflict
        {
            get { return _currentConflict; }
            set
            {
                _currentConflict = value;
                RaisePropertyChanged(nameof(CurrentConflict));
            }
        }


        #endregion

        #region Private members

        /// <summary>
        /// current page
        /// </summary>
        private int currentPage;

        /// <summary>
        /// current page number
        /// </summary>
        private int currentPageNumber;

        /// <summary>
        /// total number of pages
        /// </summary>
        private int totalPages;

        /// <summary>
        /// language service to retrive languages at runtime.
        /// </summary>
        private LanguageService.iLanguageService languageService;
        #endregion

        #region Constructor
        /// <summary>
        /// constructor for ResolveConflictsViewModel
        /// </summary>
        /// <param name="languageService"></param>
        public ResolveConflictsViewModel(LanguageService.iLanguageService languageService)
        {
            this.languageService = languageService;
            //arrange the commands for the view
            LeftCommand = new RelayCommand(Left);
            RightCommand = new RelayCommand(Right);
            AcceptCommand = new RelayCommand(Accept);
            RejectCommand = new RelayCommand(Reject);
            // Cancel leaves through Exit, which switches back to the planogram view without saving
            // anything.
            CancelCommand = new RelayCommand(Exit);
            AcceptAllCommand = new RelayCommand(AcceptAll);
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// event fired when the view is loaded.
        /// </summary>
        private void ViewLoaded()
        {
            SelectionText = languageService.GetValueToUpper("SELECTION");
            CurrentText = languageService.GetValueToUpper("CURRENT");
            PendingText = languageService.GetValueToUpper("PENDING");
            NoProductText = languageService.GetValueToUpper("NO_PRODUCT_IN_SELECTION");
            AcceptText = languageService.GetValueToUpper("ACCEPT");
            AcceptAllText = languageService.GetValueToUpper("ACCEPT_ALL");
            RejectText = languageService.GetValueToUpper("REJECT");
            CancelText = languageService.GetValueToUpper("CANCEL");
            // Runs on every view load, so returning to this screen re-reads the pending selections
            // and restarts at the first page.
            LoadSelections();
        }

        /// <summary>
        /// moves to the left selection
        /// </summary>
        private void Left()
        {
            //Check if we are at the beginning of the list
            if (currentPage > 0)
            {
                // The index never drops below zero; at the first page the press only re-runs
                // GetNextConflict, which still refreshes the displayed conflict.
                currentPage--;
            }
            GetNextConflict();
        }

        /// <summary>
        /// moves to the right selection
        /// </summary>
        private void Right()
        {
            //move to the next page
            currentPage++;
            // No upper bound here: GetNextConflict clamps an index past the end back to the last
            // unaccepted selection.
            GetNextConflict();
        }

        /// <summary>
        /// accepts the pending selection
        /// </summary>
        private void Accept()
        {
            //get selection and set to accepted
            Selections.Where(x => x == CurrentConflict).ToList().ForEach(x => x.Accept());
            // The same page index is reused against the rebuilt list of unaccepted selections; if
            // that list is empty, everything is saved and the view exits.
            GetNextConflict();
        }

        /// <summary>
        /// rejects the pending selection
        /// </summary>
        private void Reject()
        {
            //get selection and set to rejected
            Selections.Where(x => x == CurrentConflict).ToList().ForEach(x => x.Reject());
            // Reject likewise reuses the page index against the rebuilt list of unaccepted
            // selections.
            GetNextConflict();
        }

        /// <summary>
        /// exits the resolve conflicts screen
        /// </summary>
        private void Exit()
        {
            //return to plano screen
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage { UserControlType = typeof(ViewPlanogramControl) }, NotificationMessageActionToken.ViewPlanogram.ToString()));
        }

        /// <summary>
        /// accepts all the conflicts
        /// </summary>
        private void AcceptAll()
        {
            // Saves the full Selections list, not only the remaining unaccepted ones, before
            // returning to the planogram view.
            PlanogramExtension.SavePlanogramChanges(Selections);
            Exit();
        }

        /// <summary>
        /// gets the next conflict.
        /// </summary>
        private void GetNextConflict()
        {
            //get the unreviwed conflicts
            List<SelectionViewModel> conflicts = Selections.Where(x => !x.Accepted).ToList();

            //check to see if there are any
            if (conflicts.Any())
            {
                //make pages out of the conflicts
                if (currentPage < conflicts.Count() - 1)
                {
                    // Index inside the range but not the last one: with three unaccepted
                    // selections and currentPage 1, Skip(1).Take(1) yields the second one and the
                    // right arrow stays visible.
                    CurrentConflict = conflicts.Skip(currentPage).Take(1).FirstOrDefault();
                    RightVisibility = Visibility.Visible;
                }
                else
                {
                    //last element
                    currentPage = conflicts.Count - 1;
                    // Reached for the last index or any index past it: with three unaccepted
                    // selections and currentPage 5, the index becomes 2, the third selection is
                    // shown and the right arrow is hidden.
                    CurrentConflict = conflicts.LastOrDefault();
                    //hide the right button
                    RightVisibility = Visibility.Hidden;
                }
                //process the conflict
                CurrentConflict.Fillable();
                //get the page number
                currentPageNumber = (currentPage + 1);
                // Example: with currentPage 2 and three unaccepted selections, the pagination
                // format receives 3 and 3.
                totalPages = conflicts.Count();
                //set the pagination text
                PaginationText = string.Format(languageService.GetValueToUpper("PAGINATION_TEXT"), currentPageNumber, totalPages);
                //set back button properly
                LeftVisibility = currentPage > 0 ? Visibility.Visible : Visibility.Hidden;
                
                //indicate whether no current item exists
                LeftProductUnavailable = CurrentConflict.CurrentSelection == null ? Visibility.Visible : Visibility.Collapsed;
                
                //indicate whether no pending item exists
                RightProductUnavailable = !(String.IsNullOrEmpty(CurrentConflict.PendingSelection.ProductCode)) ? Visibility.Hidden : Visibility.Visible;
                


            }
            else
            {
                //accept the rest
                AcceptAll();
            }
        }

        /// <summary>
        /// loads the confilcts and displays the first one
        /// </summary>
        private void LoadSelections()
        {
            //load the conficts and plano
            Selections = PlanogramExtension.GetPendingSelections(languageService);

            // Same filter as GetNextConflict: only selections not yet accepted are paged through.
            List<SelectionViewModel> conflicts = Selections.Where(x => !x.Accepted).ToList();

            // With no unaccepted selections nothing is shown and all visibility and text
            // properties keep their previous values; unlike GetNextConflict, this path does not
            // save or exit.
            if (conflicts.Any())
            {
                //initialize the page
                currentPage = 0;
                currentPageNumber = 1;
                totalPages = conflicts.Count;
                PaginationText = string.Format(languageService.GetValueToUpper("PAGINATION_TEXT"), currentPageNumber, totalPages);

                // Page one always shows the first unaccepted selection, with the left arrow
                // hidden.
                CurrentConflict = conflicts.FirstOrDefault();
                //check for fillability
                CurrentConflict.Fillable();

                //left should be hidden
                LeftVisibility = Visibility.Hidden;
                //right should be visible provided there are enough pages
                RightVisibility = Selections.Count > 1 ? Visibility.Visible : Visibility.Hidden;
                //indicate whether no current item exists
                LeftProductUnavailable = CurrentConflict.CurrentSelection == null ? Visibility.Visible : Visibility.Collapsed;

                //indicate whether no pending item exists
                RightProductUnavailable = !(String.IsNullOrEmpty(CurrentConflict.PendingSelection.ProductCode)) ? Visibility.Hidden : Visibility.Visible;
            }
        }
        #endregion
    }
}
