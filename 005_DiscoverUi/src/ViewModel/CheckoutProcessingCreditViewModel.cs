/*
 * Shows a processing screen while the session's checkout activity completes a credit payment. It
 * turns the activity's outcome events, or a dialog timeout, into requests for the next dialog.
 * ViewLoaded fetches the activity and subscribes to its success, failed and vending events and to
 * DialogTimeoutMessage; ViewUnloaded detaches them and relies on ViewLoaded having set
 * checkoutActivity. Every handler runs its work on the UI dispatcher, fills the next view model
 * from SimpleIoc and then sends a DialogWindowMessage naming the control to show. On a timeout the
 * transaction either finishes offline as a success or is marked as timed out and reported as a
 * failure.
 */
using CreditHandler;
using Discover.Ui.Activities;
using Discover.Ui.Model;
using Discover.Ui.View;
using ConfigurationService;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using NLog;
using SessionService;
using System;
using System.Windows;
using System.Windows.Input;
using DatabaseService;
using Discover.Ui.Helpers;

namespace Discover.Ui.ViewModel
{
	public class CheckoutProcessingCreditViewModel : ViewModelBase
	{
		#region private fields
		private string processingCreditText;
		private string processingDeviceText;
		private iCheckoutActivity checkoutActivity;
		private iCreditHandlerService creditHandlerService;
		private iSessionService sessionService;
		private iLanguageService languageService;
		private iConfigurationService configurationService;
		/// <summary>
		/// Success control chosen at load time, used by both the success event and the offline
		/// timeout path.
		/// </summary>
		private Type returnType;
		/// <summary>
		/// Seconds the success dialog stays open, at least 5.
		/// </summary>
		private int displayReceiptTimeout;
		#endregion

		#region Commands
		public ICommand ViewLoadedCommand { get; private set; }
		public ICommand ViewUnloadedCommand { get; private set; }
		#endregion

		#region Public Properties
		public string ProcessingCreditText
		{
			get { return processingCreditText; }
			set
			{
				processingCreditText = value;
				RaisePropertyChanged(nameof(ProcessingCreditText));
			}
		}

		public string ProcessingDeviceText
		{
			get { return processingDeviceText; }
			set
			{
				processingDeviceText = value;
				RaisePropertyChanged(nameof(ProcessingDeviceText));
			}
		}

		#endregion

		public CheckoutProcessingCreditViewModel(iSessionService sessionService, 
			iCreditHandlerService creditHandlerService, 
			iLanguageService languageService, 
			iConfigurationService configurationService)
		{
			this.sessionService = sessionService;
			this.creditHandlerService = creditHandlerService;
			this.languageService = languageService;
			this.configurationService = configurationService;
			ViewLoadedCommand = new RelayCommand(ViewLoaded, false);
			ViewUnloadedCommand = new RelayCommand(ViewUnloaded, false);
		}

		private void ViewLoaded()
		{
			// The activity is fetched again on every load, so the handlers are attached to the
			// activity that is current at that moment.
			checkoutActivity = sessionService.GetActivity<iCheckoutActivity>();
			checkoutActivity.CheckoutSuccess += CheckoutActivity_CheckoutSuccess;
			checkoutActivity.CheckoutFailed += CheckoutActivity_CheckoutFailed;
			checkoutActivity.CheckoutVending += CheckoutActivity_CheckoutVending;
			MessengerInstance.Register<NotificationMessage<DialogTimeoutMessage>>(this, DialogTimedOut);
			// With DISPLAYRECEIPTOPTIONAL true (the default) the plain CheckoutSuccessControl is
			// used; with false the receipt control is shown instead.
			returnType = configurationService.GetValue<bool>(SettingNames.DISPLAYRECEIPTOPTIONAL, true)
				? typeof(View.CheckoutSuccessControl) : typeof(View.CheckoutSuccessReceiptControl);
			displayReceiptTimeout = configurationService.GetValue<int>(SettingNames.DISPLAYRECEIPTTIMEOUT, 5);
			// Values below 5 are raised to 5: a setting of 3 gives 5, and 10 stays 10, which
			// becomes 10000 ms in the success dialog timeout.
			displayReceiptTimeout = displayReceiptTimeout < 5 ? 5 : displayReceiptTimeout;
			// The resource's value is itself used as a language key; when the resource is absent,
			// the key "CHECKOUT" is looked up instead.
			string caption = Application.Current.Resources["PROCESSING_CREDIT_TRANSACTION"] == null
				? @"CHECKOUT"
				: Application.Current.Resources["PROCESSING_CREDIT_TRANSACTION"].ToString();
			this.ProcessingCreditText = languageService.GetValue(caption);
			this.ProcessingDeviceText = languageService.GetValue(@"PROCESSING_DEVICE_TRANSACTION");
		}

		private void ViewUnloaded()
		{
			MessengerInstance.Unregister<NotificationMessage<DialogTimeoutMessage>>(this, DialogTimedOut);
			checkoutActivity.CheckoutFailed -= CheckoutActivity_CheckoutFailed;
			checkoutActivity.CheckoutSuccess -= CheckoutActivity_CheckoutSuccess;
			checkoutActivity.CheckoutVending -= CheckoutActivity_CheckoutVending;
		}

		private void CheckoutActivity_CheckoutVending(object sender, CheckoutVendStatus status)
		{
			Application.Current.Dispatcher.Invoke(() =>
			{
				var vm = SimpleIoc.Default.GetInstance<CheckoutProcessingVendingViewModel>();
				vm.Transaction = status.Transaction;
				// The vending view model is filled before the dialog is requested, so the control
				// opens with the current transaction and status.
				vm.SetVendingMessage(status);

				this.MessengerInstance.Send<NotificationMessage<DialogWindowMessage>>(
					new NotificationMessage<DialogWindowMessage>(
					new DialogWindowMessage()
					{
						UserControlType = typeof(CheckoutProcessingVendingControl)
					}, @"Vending"));
			});
		}

		private void CheckoutActivity_CheckoutFailed(object sender, TransactionDto e)
		{
			Application.Current.Dispatcher.Invoke(() =>
			{
				this.MessengerInstance.Send<NotificationMessage<DialogWindowMessage>>(
				new NotificationMessage<DialogWindowMessage>(
					new DialogWindowMessage()
					{
						UserControlType = typeof(CheckoutFailureControl)
					}, @"CheckoutFailure"));
			});
		}

		private void CheckoutActivity_CheckoutSuccess(object sender, TransactionDto e)
		{
			Application.Current.Dispatcher.Invoke(()=> {
				var vm = SimpleIoc.Default.GetInstance<CheckoutSuccessViewModel>();
				// The success view model receives the transaction before its dialog is shown.
				vm.SetTransaction(e);
				this.MessengerInstance.Send<NotificationMessage<DialogWindowMessage>>(
					new NotificationMessage<DialogWindowMessage>(
					new DialogWindowMessage()
					{
						UserControlType = returnType,
						DialogTimeout = new DialogTimeoutMessage { Timeout = displayReceiptTimeout * 1000 }
					}, @"CheckoutSuccess"));
			});
		}

		private void DialogTimedOut(NotificationMessage<DialogTimeoutMessage> msg)
		{
			// Runs for every DialogTimeoutMessage received while this view is loaded; the
			// message's contents are not looked at.
			Application.Current.Dispatcher.Invoke(() => {
				// check if we can go offline
				if (creditHandlerService.CanRunOffline(checkoutActivity.Transaction))
				{
					// The activity is switched to offline before its transaction is given to the
					// success view model, which is assigned through the property here rather than
					// SetTransaction.
					checkoutActivity.SetOffline();
					var vm = SimpleIoc.Default.GetInstance<CheckoutSuccessViewModel>();
					vm.Transaction = checkoutActivity.Transaction;

					// complete this checkout activity in the session service.
					sessionService.Complete(sessionService.GetActivity<iShoppingActivity>(false));
					// The shopping activity is completed before the checkout activity.
					sessionService.Complete(checkoutActivity);

					this.MessengerInstance.Send<NotificationMessage<DialogWindowMessage>>(
					new NotificationMessage<DialogWindowMessage>(
					new DialogWindowMessage()
					{
						UserControlType = returnType,
						DialogTimeout = new DialogTimeoutMessage { Timeout = displayReceiptTimeout * 1000 }
					}, @"CheckoutSuccess"));
				}
				else
				{
					// A transaction that cannot run offline is marked as timed out and ends in the
					// same failure dialog as the CheckoutFailed event.
					checkoutActivity.SetTransactionTimedOut();
					this.MessengerInstance.Send<NotificationMessage<DialogWindowMessage>>(
					new NotificationMessage<DialogWindowMessage>(
					new DialogWindowMessage()
					{
						UserControlType = typeof(CheckoutFailureControl)
					}, @"CheckoutFailure"));
				}
			});
		}
	}
}
