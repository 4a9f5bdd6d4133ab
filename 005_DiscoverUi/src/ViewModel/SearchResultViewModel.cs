/*
 * Handles the pick of a product from search results: SelectProductCommand passes the chosen
 * Product to SelectProduct. SelectProduct adds the product to the session's shopping activity and
 * tells the messenger to show ShoppingCartControl. Then, depending on the age-restriction settings
 * and the pin result held by LogInViewModel, it may send a "SelectProduct" dialog message. The
 * session and configuration services come in through the constructor and are kept for these calls.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Input;
using Discover.Ui.Activities;
using Discover.Ui.Model;
using Discover.Ui.View;
using DatabaseService;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Ioc;
using ConfigurationService;
using SessionService;

namespace Discover.Ui.ViewModel
{
    public class SearchResultViewModel : ViewModelBase
    {
        private Product _foundProduct;
        private iSessionService sessionService;
        private iConfigurationService configuration;
        private bool isAgeRestrictionOn;
        
        /// <summary>
        /// Команда за селектирање продукт во менито
        /// </summary>
        public ICommand SelectProductCommand { get; private set; }
        public Product FoundProduct
        {
            get
            {
                return _foundProduct;
            }
            set
            {
                _foundProduct = value;
                RaisePropertyChanged("FoundProduct");
            }
        }
        /// <summary>
        /// Конструкторот на класата
        /// </summary>
        public SearchResultViewModel(iSessionService sessionService, iConfigurationService configuration)
        {
            this.sessionService = sessionService;
            this.configuration = configuration;
            SelectProductCommand = new RelayCommand<Product>(SelectProduct);
            isAgeRestrictionOn = configuration.GetValue(SettingNames.AGERESTRICTION_PIN_OVERRIDE, true);
        }

        /// <summary>
        /// Се повикува кога корисникот селектира продукт
        /// </summary>
        /// <param name="prod">Продуктот што менито ќе почне да го врши</param>
        private void SelectProduct(Product prod)
        {
            // Adding the item and switching to the cart happen first and regardless of the age
            // checks below, so the cart changes even when no dialog message follows.
            sessionService.GetActivity<iShoppingActivity>(true).AddItem(prod, String.Empty, 0);
            MessengerInstance.Send(new NotificationMessage<Type>(typeof(ShoppingCartControl), "SwitchViewContent"));
            // The pin result is read from the LogInViewModel instance held by the SimpleIoc
            // default container, so it is whatever that view model last recorded.
            var isAgeRestrictionPinSuccess = SimpleIoc.Default.GetInstance<LogInViewModel>().isAgeRestrictionPinSuccess;
            // A category of exactly "None" sends the dialog message with no further checks.
            if (configuration.GetValue(SettingNames.AGERESTRICTION_CATEGORY) == "None")
            {
                MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage(), "SelectProduct"));
            }            
            else if ((configuration.GetValue(SettingNames.AGERESTRICTION_CATEGORY) != "None") && (configuration.GetValue(SettingNames.AGERESTRICTION_PIN_OVERRIDE, true) == false) && (isAgeRestrictionPinSuccess == true))
            {
                // Reached only for a category other than "None" when the pin-override setting is
                // false and the pin succeeded; with the override true or a failed pin, no dialog
                // message is sent.
                MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage(), "SelectProduct"));                
            }
        }
    }
}
