/*
 * Backs the product search dialog. Each load resets the text and results. Search matches the
 * trimmed, upper-cased text against product names and codes in a new database context, ordered by
 * name, and wraps each hit in a SearchResultViewModel that holds the session and configuration
 * services. Close only sends the "CloseProductSearch" token.
 */
using ConfigurationService;
using DatabaseService;
using Discover.Ui.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using SessionService;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// Product search: products whose name or code holds the typed text, each shown as a
    /// SearchResultViewModel, which adds the chosen one to the cart.
    /// </summary>
    public class ProductSearchViewModel : ViewModelBase
    {
        private iSessionService sessionService;
        private iLanguageService languageService;
        private iConfigurationService configurationService;
        private string searchText;
        private string searchLabelText;
        private string closeText;
        /// <summary>
        /// Starts as an empty collection so the bound list is not null before the first load.
        /// </summary>
        private ObservableCollection<SearchResultViewModel> searchResults = new ObservableCollection<SearchResultViewModel>();

        public ICommand SearchCommand { get; private set; }
        public ICommand CloseCommand { get; private set; }
        public ICommand ViewLoadedCommand { get; private set; }

        public string SearchText
        {
            get { return searchText; }
            set { searchText = value; RaisePropertyChanged(nameof(SearchText)); }
        }

        public ObservableCollection<SearchResultViewModel> SearchResults
        {
            get { return searchResults; }
            set { searchResults = value; RaisePropertyChanged(nameof(SearchResults)); }
        }

        public string SearchLabelText
        {
            get { return searchLabelText; }
            set { searchLabelText = value; RaisePropertyChanged(nameof(SearchLabelText)); }
        }

        public string CloseText
        {
            get { return closeText; }
            set { closeText = value; RaisePropertyChanged(nameof(CloseText)); }
        }

        public ProductSearchViewModel(iSessionService sessionService, iLanguageService languageService, iConfigurationService configurationService)
        {
            this.sessionService = sessionService;
            this.languageService = languageService;
            this.configurationService = configurationService;
            SearchCommand = new RelayCommand(Search);
            CloseCommand = new RelayCommand(Close);
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
        }

        private void ViewLoaded()
        {
            SearchLabelText = languageService.GetValueToUpper("SEARCH");
            CloseText = languageService.GetValueToUpper("CLOSE_TEXT");
            // Clears the previous user's text and results each time the dialog loads.
            SearchText = string.Empty;
            SearchResults = new ObservableCollection<SearchResultViewModel>();
        }

        /// <summary>
        /// The match ignores case; an empty text finds nothing.
        /// </summary>
        public void Search()
        {
            // Null becomes empty, then the text is trimmed and upper-cased: "  cola " becomes
            // "COLA".
            var text = (SearchText ?? string.Empty).Trim().ToUpper();
            using (var db = new EfDbContext())
            {
                // An empty text skips the query. Contains("") would match every product, so this
                // keeps a blank search from listing the whole table.
                var products = text.Length == 0 ? new System.Collections.Generic.List<Product>()
                    : db.Products.Where(x => x.Name.ToUpper().Contains(text) || x.Code.ToUpper().Contains(text)).OrderBy(x => x.Name).ToList();
                // A new collection goes through the setter, so the view rebinds to the new
                // results. The projection runs over the list already loaded, not the database.
                SearchResults = new ObservableCollection<SearchResultViewModel>(products.Select(x => new SearchResultViewModel(sessionService, configurationService) { FoundProduct = x }));
            }
        }

        private void Close()
        {
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage(), "CloseProductSearch"));
        }
    }
}
