/*
 * Shows vending progress during checkout and, once the checkout activity reports success, moves on
 * to the success screen. ViewLoaded fetches the session's checkout activity, subscribes to its
 * vending and success events, and reads the receipt timeout and which success control to show.
 * ViewUnloaded unsubscribes and resets the text, so a load must come before it. Vending events
 * rewrite DialogText with the selection, its position and the product name. The success event, on
 * the UI dispatcher, waits three seconds, hands the transaction to the success view model and
 * requests the success dialog.
 */
using CreditHandler;
using Discover.Ui.Activities;
using Discover.Ui.Model;
using Discover.Ui.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using LanguageService;
using ConfigurationService;
using System;
using System.Threading.Tasks;
using System.Windows;
using SessionService;
using DatabaseService;
using ShoppingCartService;
using System.Windows.Threading;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class CheckoutProcessingVendingViewModel : ViewModelBase
    {
        #region Private Member Vars

        private string dialogText;
        /// <summary>
        /// Fetched from the session in ViewLoaded; ViewUnloaded dereferences it, so an unload must
        /// not run before a load.
        /// </summary>
        iCheckoutActivity checkoutActivity;
        iSessionService sessionService;
        iLanguageService languageService;
        iConfigurationService configurationService;
        private Type returnType;
        /// <summary>
        /// Seconds, at least 5 after ViewLoaded; WaitReply multiplies it by 1000, so the minimum
        /// gives a 5000 ms dialog timeout.
        /// </summary>
        private int displayReceiptTimeout;
        #endregion

        #region Commands

        /// <summary>
        /// Gets the ViewLoadedCommand.
        /// </summary>
        public System.Windows.Input.ICommand ViewLoadedCommand { get; private set; }

        /// <summary>
        /// Gets the ViewUnloadedCommand.
        /// </summary>
        public System.Windows.Input.ICommand ViewUnloadedCommand { get; private set; }

        #endregion

        #region Public Members
        public string DialogText
        {
            get
            {
                return dialogText;
            }

            set
            {
                dialogText = value;
                RaisePropertyChanged("DialogText");
            }
        }

        public CreditHandler.TransactionDto Transaction { get; set; }

        #endregion

        #region Constructor

        public CheckoutProcessingVendingViewModel(iSessionService sessionService, iLanguageService languageService, iConfigurationService configurationService)
        {
            this.sessionService = sessionService;
            this.languageService = languageService;
            this.configurationService = configurationService;

            this.ViewLoadedCommand = new RelayCommand(this.ViewLoaded);
            this.ViewUnloadedCommand = new RelayCommand(this.ViewUnloaded);
        }

        #endregion

        #region Private Methods

        private void ViewUnloaded()
        {
            // Detaching both handlers stops the session-held activity from calling into this view
            // model after its view is gone; ViewLoaded attaches them again on the next load.
            checkoutActivity.CheckoutSuccess -= CheckoutActivity_CheckoutSuccess;
            checkoutActivity.CheckoutVending -= CheckoutActivity_CheckoutVending;
            DialogText = string.Format(languageService.GetValueToUpper("VENDING"), "...");
        }

        private void ViewLoaded()
        {
            checkoutActivity = sessionService.GetActivity<iCheckoutActivity>(true);
            checkoutActivity.CheckoutSuccess += CheckoutActivity_CheckoutSuccess;
            checkoutActivity.CheckoutVending += CheckoutActivity_CheckoutVending;

            displayReceiptTimeout = configurationService.GetValue(ConfigurationService.SettingNames.DISPLAYRECEIPTTIMEOUT, 5);
            // Any configured value under 5 is raised to 5: 2 becomes 5, 8 stays 8.
            displayReceiptTimeout = displayReceiptTimeout >= 5 ? displayReceiptTimeout : 5; //Having timeout of 0 seconds makes no sense, don't do that.
            // True, which is also the fallback passed here, picks CheckoutSuccessControl; false
            // picks CheckoutSuccessReceiptControl.
            returnType = configurationService.GetValue(ConfigurationService.SettingNames.DISPLAYRECEIPTOPTIONAL, true) ? typeof(CheckoutSuccessControl) : typeof(CheckoutSuccessReceiptControl);
        }

        private void CheckoutActivity_CheckoutVending(object sender, Activities.CheckoutVendStatus status)
        {
            SetVendingMessage(status);
        }

        public void SetVendingMessage(CheckoutVendStatus status)
        {
            // Fills the VENDING template's first placeholder; for selection 12, item 1 of 3,
            // product Cola, the inserted text is "#12 (1 of 3)" with "COLA" on a second line.
            DialogText = string.Format(languageService.GetValueToUpper("VENDING"), string.Format("#{0} ({1} of {2})\n{3}", status.Selection, status.CurrentCount, status.TotalCount, status.CurrentCartItem.Product.Name.ToUpper()));
        }

        private void CheckoutActivity_CheckoutSuccess(object sender, CreditHandler.TransactionDto e)
        {
            // Runs WaitReply on the UI dispatcher; Invoke returns as soon as WaitReply reaches its
            // await, so the event raiser is not held for the three-second delay.
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
                WaitReply(e);
            }));

        }

        private async void WaitReply(CreditHandler.TransactionDto e)
        {
            await Task.Delay(3000);
            // The transaction is handed to the shared CheckoutSuccessViewModel before the message
            // is sent, so it is in place when the success control is shown.
            SimpleIoc.Default.GetInstance<CheckoutSuccessViewModel>().SetTransaction(e);
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage() { UserControlType = returnType,
                DialogTimeout = new DialogTimeoutMessage
            {
                Timeout = displayReceiptTimeout * 1000,
            }
            }, "CheckoutSuccess"));
        }
        #endregion
    }
}
