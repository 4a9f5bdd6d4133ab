/*
 * Presents the insufficient stored-value funds dialog with localized, upper-cased texts and two
 * ways out: topping up the account or going back to edit the cart. SetTransaction supplies the
 * failed transaction that MyAccount copies stored-value details from, and ViewUnloaded clears it.
 * Each new showing therefore needs SetTransaction again before My Account is used.
 */
using CreditHandler;
using Discover.Ui.Activities;
using Discover.Ui.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using SessionService;
using System;
using System.Windows;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
	public class CheckoutFailureInsufficientFundsViewModel : ViewModelBase
	{
		#region private fields
		private string _insufficientFundsMessage;
		private string _myAccountText;
		private string _editCartText;
		private TransactionDto transaction;
		private iSessionService sessionService;
		private iCreditHandlerService creditHandlerService;
		private iLanguageService languageService;
		#endregion

		#region Commands
		public ICommand MyAccountCommand { get; private set; }
		public ICommand EditCartCommand { get; private set; }
		public ICommand ViewLoadedCommand { get; private set; }
		public ICommand ViewUnloadedCommand { get; private set; }
		#endregion

		#region Public Properties
		public string InsufficientFundsMessage
		{
			get { return _insufficientFundsMessage; }
			set
			{
				_insufficientFundsMessage = value;
				RaisePropertyChanged(nameof(InsufficientFundsMessage));
			}
		}

		public string MyAccountText
		{
			get { return _myAccountText; }
			set
			{
				_myAccountText = value;
				RaisePropertyChanged(nameof(MyAccountText));
			}
		}

		public string EditCartText
		{
			get { return _editCartText; }
			set
			{
				_editCartText = value;
				RaisePropertyChanged(nameof(EditCartText));
			}
		}
		#endregion

		public CheckoutFailureInsufficientFundsViewModel(iSessionService sessionService,
			iCreditHandlerService creditHandlerService,
			iLanguageService languageService)
		{
			this.sessionService = sessionService;
			this.creditHandlerService = creditHandlerService;
			this.languageService = languageService;

			MyAccountCommand = new RelayCommand(MyAccount, false);
			EditCartCommand = new RelayCommand(EditCart, false);
			ViewLoadedCommand = new RelayCommand(ViewLoaded, false);
			ViewUnloadedCommand = new RelayCommand(ViewUnloaded, false);
		}

		private void ViewLoaded()
		{
			string name = creditHandlerService.GetStoredValueName().ToUpper();
			// The stored-value name is upper-cased and substituted into the {0} placeholder of the
			// localized CHECKOUT_INSUFFICENT_FUNDS text, so a name of "credit" appears as
			// "CREDIT".
			this.InsufficientFundsMessage = string.Format(languageService.GetValueToUpper("CHECKOUT_INSUFFICENT_FUNDS"), name);
			this.MyAccountText = languageService.GetValueToUpper("MY_ACCOUNT");
			this.EditCartText = languageService.GetValueToUpper("EDIT_CART");
		}

		private void ViewUnloaded()
		{
			// Dropping the reference stops a later My Account press from working from a previous
			// checkout's transaction.
			transaction = null;
		}

		public void SetTransaction(TransactionDto transaction)
		{
			this.transaction = transaction;
		}

		private void MyAccount()
		{
			var storedValueActivity = sessionService.GetActivity<iStoredValueActivity>();
			// A new transaction of replenishment type is built instead of reusing the failed one;
			// only the stored-value details are copied across from it.
			var newTransaction = new TransactionDto()
			{
				TransactionType = TransactionType.STORED_VALUE_REPLENISHMENT
			};
			newTransaction.CopyStoredValue(transaction);
			// The activity receives the prepared transaction before GetInfo is called on it.
			storedValueActivity.SetTransaction(newTransaction);
			storedValueActivity.GetInfo(true);
		}

		public void EditCart()
		{
			// Sends an empty dialog message; the "EditCart" notification text is the only thing
			// that tells the receiver what was chosen.
			this.MessengerInstance.Send<NotificationMessage<DialogWindowMessage>>(
				new NotificationMessage<DialogWindowMessage>(
					new DialogWindowMessage(), 
					@"EditCart"));
		}
	}
}
