/*
 * Drives a yes/no dialog that asks before a shopping cart item is removed. The caller sets
 * SelectedProduct before the view loads. ViewLoaded then builds the localized question and button
 * captions, and ViewUnloaded clears the question. Either answer closes the dialog through a Close
 * message on the messenger, and only the yes answer then passes the product to the shopping cart
 * service for removal.
 */
using Discover.Ui.Activities;
using Discover.Ui.Lib;
using Discover.Ui.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using ShoppingCartService;
using System.Windows;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// view model for the remove product confirmation dialog
    /// </summary>
    public class RemoveProductConfirmationViewModel : ViewModelBase
    {
        #region Public members
        /// <summary>
        /// yes command
        /// </summary>
        public ICommand YesCommand { get; private set; }
        /// <summary>
        /// no command
        /// </summary>
        public ICommand NoCommand { get; private set; }

        /// <summary>
        /// view loaded command
        /// </summary>
        public ICommand ViewLoadedCommand { get; set; }

        /// <summary>
        /// view unloaded command
        /// </summary>
        public ICommand ViewUnloadedCommand { get; set; }

        /// <summary>
        /// the selected product
        /// </summary>
        public ShoppingCartItem SelectedProduct { get; set; }

        private string _productName;
        /// <summary>
        /// product name
        /// </summary>
        public string ProductName
        {
            get
            {
                return _productName;
            }
            set
            {
                _productName = value;
                RaisePropertyChanged(nameof(ProductName));
            }
        }

        private string _removeProductMessage;
        /// <summary>
        /// remove product message
        /// </summary>
        public string RemoveProductMessage
        {
            get
            {
                return _removeProductMessage;
            }
            set
            {
                _removeProductMessage = value;
                RaisePropertyChanged(nameof(RemoveProductMessage));
            }
        }
        private string _yesText;

        public string YesText
        {
            get { return _yesText; }
            set
            {
                _yesText = value;
                RaisePropertyChanged(nameof(YesText));
            }
        }
        private string _noText;

        public string NoText
        {
            get { return _noText; }
            set
            {
                _noText = value;
                RaisePropertyChanged(nameof(NoText));
            }
        }
        #endregion

        #region Services

        /// <summary>
        /// Services injected through the constructor; the language service turns keys into the
        /// upper-cased display text for every caption set in ViewLoaded.
        /// </summary>
        private iShoppingCartService shoppingCartService;
        private iLanguageService languageService;
        #endregion

        #region constructors
        /// <summary>
        /// constructorfor RemoveProductConfirmationViewModel
        /// </summary>
        /// <param name="shoppingCartService"></param>
        public RemoveProductConfirmationViewModel(iShoppingCartService shoppingCartService, LanguageService.iLanguageService lngSvc)
        {
            this.shoppingCartService = shoppingCartService;
            this.languageService = lngSvc;
            YesCommand = new RelayCommand(Yes);
            NoCommand = new RelayCommand(No);

            //load and unload commands
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
            ViewUnloadedCommand = new RelayCommand(ViewUnloaded);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// view loaded implementation
        /// set the remove product confirnation message
        /// </summary>
        private void ViewLoaded()
        {
            // Without a selected product the message is left as it was, which after a previous
            // unload is the empty string.
            if (SelectedProduct != null)
            {
                // The localized text is a format string whose first placeholder receives the
                // product's name, so the selected item must carry a Product.
                RemoveProductMessage = string.Format(languageService.GetValueToUpper("REMOVE_PRODUCT_CONFIRMATION"), SelectedProduct.Product.Name);
                
            }
            YesText = languageService.GetValueToUpper("YES");
            // The key for the no caption can be overridden by an application resource named NO.
            // The resource value is itself used as a language key, and the plain key NO is the
            // fallback when no such resource exists.
            string noTextKey = (System.Windows.Application.Current.Resources["NO"] != null ? System.Windows.Application.Current.Resources["NO"].ToString() : "NO");
            NoText = languageService.GetValueToUpper(noTextKey);
        }

        /// <summary>
        /// view unloaded implementation
        /// reset the values
        /// </summary>
        private void ViewUnloaded()
        {
            //clear
            RemoveProductMessage = string.Empty;
        }

        /// <summary>
        /// Handles the yes answer: the dialog is closed first and the removal runs afterwards, so
        /// the close message has already been sent when the cart changes.
        /// </summary>
        private void Yes()
        {
            
            //confirm
            //close the dialog
            CloseDialogue();

            //remove the product through the shopping cart service
            shoppingCartService.RemoveItem(SelectedProduct.Product, false);
        }

        /// <summary>
        /// Handles the no answer by closing the dialog and leaving the cart unchanged.
        /// </summary>
        private void No()
        {
            //cancel
            //close the dialog
            CloseDialogue();
        }

        /// <summary>
        /// Shared by both answers: it sends a Close notification carrying no user control type, so
        /// no new view is requested.
        /// </summary>
        private void CloseDialogue()
        {
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage { UserControlType = null }, NotificationMessageActionToken.Close.ToString()));
        }
        #endregion
    }
}
