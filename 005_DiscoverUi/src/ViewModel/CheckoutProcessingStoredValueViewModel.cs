/*
 * Subscribes to the checkout activity's success, failure and vending events when the view loads
 * and drops them when it unloads, turning each event into a dialog message for the next screen.
 * Before sending, it hands the transaction or status to the target view model taken from
 * SimpleIoc, so that screen has its data when it loads. A broadcast dialog timeout either
 * completes the sale offline, closing the shopping and checkout activities, or marks the
 * transaction timed out and shows the failure dialog. Which success screen follows and how long it
 * stays are read from configuration on each load.
 */
using ConfigurationService;
using CreditHandler;
using Discover.Ui.Activities;
using Discover.Ui.Model;
using Discover.Ui.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using SessionService;
using System;
using System.Windows;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// Waits on the checkout activity for a stored-value payment, as the credit dialog does, and
    /// routes the outcome to vending, success, insufficient funds (with a top-up offer) or failure.
    /// On the dialog timeout it completes offline when the credit handler allows it.
    /// </summary>
    public class CheckoutProcessingStoredValueViewModel : ViewModelBase
    {
        /// <summary>
        /// Fetched on each load and kept so that unload detaches from the same instance and the
        /// timeout handler can read its transaction.
        /// </summary>
        private iCheckoutActivity checkoutActivity;
        private iSessionService sessionService;
        private iCreditHandlerService creditHandlerService;
        private iLanguageService languageService;
        private iConfigurationService configurationService;
        private Type returnType;
        /// <summary>
        /// Seconds, not milliseconds; ShowSuccess multiplies it by 1000.
        /// </summary>
        private int displayReceiptTimeout;
        private string processingStoredValueText;

        public ICommand ViewLoadedCommand { get; private set; }
        public ICommand ViewUnloadedCommand { get; private set; }

        public string ProcessingStoredValueText
        {
            get { return processingStoredValueText; }
            set { processingStoredValueText = value; RaisePropertyChanged(nameof(ProcessingStoredValueText)); }
        }

        public CheckoutProcessingStoredValueViewModel(iSessionService sessionService, iCreditHandlerService creditHandlerService, iLanguageService languageService, iConfigurationService configurationService)
        {
            this.sessionService = sessionService;
            this.creditHandlerService = creditHandlerService;
            this.languageService = languageService;
            this.configurationService = configurationService;
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
            ViewUnloadedCommand = new RelayCommand(ViewUnloaded);
        }

        private void ViewLoaded()
        {
            checkoutActivity = sessionService.GetActivity<iCheckoutActivity>();
            checkoutActivity.CheckoutSuccess += CheckoutActivity_CheckoutSuccess;
            checkoutActivity.CheckoutFailed += CheckoutActivity_CheckoutFailed;
            checkoutActivity.CheckoutVending += CheckoutActivity_CheckoutVending;
            MessengerInstance.Register<NotificationMessage<DialogTimeoutMessage>>(this, DialogTimedOut);
            // With DISPLAYRECEIPTOPTIONAL true, or unset, the success screen asks whether to show
            // the receipt; when false it opens the receipt control directly.
            returnType = configurationService.GetValue(SettingNames.DISPLAYRECEIPTOPTIONAL, true) ? typeof(CheckoutSuccessControl) : typeof(CheckoutSuccessReceiptControl);
            // Never under five seconds: a setting of 3 gives 5, a setting of 12 gives 12, and no
            // setting gives 5, which becomes 5000 ms in ShowSuccess.
            displayReceiptTimeout = Math.Max(configurationService.GetValue(SettingNames.DISPLAYRECEIPTTIMEOUT, 5), 5);
            // Without a translation the "{0}" fallback leaves just the stored-value name; a null
            // name formats as an empty string.
            ProcessingStoredValueText = string.Format(languageService.GetValueToUpper("PROCESSING_STORED_VALUE_TRANSACTION") ?? "{0}", creditHandlerService.GetStoredValueName()?.ToUpper());
        }

        private void ViewUnloaded()
        {
            // Detaching here keeps a later checkout's events and timeouts from driving this dialog
            // after it has left the screen.
            MessengerInstance.Unregister<NotificationMessage<DialogTimeoutMessage>>(this, DialogTimedOut);
            checkoutActivity.CheckoutSuccess -= CheckoutActivity_CheckoutSuccess;
            checkoutActivity.CheckoutFailed -= CheckoutActivity_CheckoutFailed;
            checkoutActivity.CheckoutVending -= CheckoutActivity_CheckoutVending;
        }

        private void CheckoutActivity_CheckoutVending(object sender, CheckoutVendStatus status)
        {
            // Activity events can arrive off the UI thread; Dispatcher.Invoke runs the work on
            // that thread and blocks the raising thread until the dialog message is sent.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var vm = SimpleIoc.Default.GetInstance<CheckoutProcessingVendingViewModel>();
                // The transaction and message are set before the dialog is requested, so the
                // vending view has them when it loads.
                vm.Transaction = status.Transaction;
                vm.SetVendingMessage(status);
                MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage { UserControlType = typeof(CheckoutProcessingVendingControl) }, "Vending"));
            });
        }

        private void CheckoutActivity_CheckoutSuccess(object sender, TransactionDto e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // SetTransaction also fills the receipt display through CheckoutSuccessViewModel's
                // Transaction setter, so both success screens have it.
                SimpleIoc.Default.GetInstance<CheckoutSuccessViewModel>().SetTransaction(e);
                ShowSuccess();
            });
        }

        private void CheckoutActivity_CheckoutFailed(object sender, TransactionDto e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Only an insufficient-funds failure passes the transaction on, for the top-up
                // offer; any other failure shows the generic dialog without it.
                if (e.InsufficientFunds)
                {
                    SimpleIoc.Default.GetInstance<CheckoutFailureInsufficientFundsViewModel>().SetTransaction(e);
                    MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage { UserControlType = typeof(CheckoutFailureInsufficientFundsControl) }, "CheckoutFailureInsufficientFunds"));
                }
                else
                {
                    MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage { UserControlType = typeof(CheckoutFailureControl) }, "CheckoutFailure"));
                }
            });
        }

        private void DialogTimedOut(NotificationMessage<DialogTimeoutMessage> msg)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (creditHandlerService.CanRunOffline(checkoutActivity.Transaction))
                {
                    // Offline completion marks the transaction offline and sets it straight on the
                    // success view model. The shopping activity is then completed before the
                    // checkout activity.
                    checkoutActivity.SetOffline();
                    SimpleIoc.Default.GetInstance<CheckoutSuccessViewModel>().Transaction = checkoutActivity.Transaction;
                    sessionService.Complete(sessionService.GetActivity<iShoppingActivity>(false));
                    sessionService.Complete(checkoutActivity);
                    ShowSuccess();
                }
                else
                {
                    // When offline completion is not allowed, the transaction is marked timed out
                    // and the generic failure dialog follows.
                    checkoutActivity.SetTransactionTimedOut();
                    MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage { UserControlType = typeof(CheckoutFailureControl) }, "CheckoutFailure"));
                }
            });
        }

        private void ShowSuccess()
        {
            // The success dialog carries its own timeout: displayReceiptTimeout seconds expressed
            // in milliseconds.
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage
            {
                UserControlType = returnType,
                DialogTimeout = new DialogTimeoutMessage { Timeout = displayReceiptTimeout * 1000 }
            }, "CheckoutSuccess"));
        }
    }
}
