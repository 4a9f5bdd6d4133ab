/*
 * Shows a general checkout failure prompt and reports the user's choice through the messenger. The
 * texts are looked up again each time the view loads. The choice is sent as a DialogWindowMessage
 * whose notification is "OK" or "Cancel". Only Cancel also resets the session's activities, and it
 * does this before the message is sent.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using SessionService;
using System.Windows.Input;
using LanguageService;
using Discover.Ui.Model;
using System.Windows;

namespace Discover.Ui.ViewModel
{
	public class CheckoutFailureViewModel : ViewModelBase
	{
		#region private fields
		private string checkoutFailureMessage;
		private string _okText;
		private string _cancelText;
		private iSessionService sessionService;
		private iLanguageService languageService;
		#endregion

		#region Commands
		public ICommand ViewLoadedCommand { get; private set; }
		public ICommand ViewUnloadedCommand { get; private set; }
		public ICommand OKCommand { get; private set; }
		public ICommand CancelCommand { get; private set; }
		#endregion

		#region Public Properties
		public string CheckoutFailureMessage
		{
			get { return checkoutFailureMessage; }
			set
			{
				checkoutFailureMessage = value;
				RaisePropertyChanged(nameof(CheckoutFailureMessage));
			}
		}

		public string OKText
		{
			get { return _okText; }
			set
			{
				_okText = value;
				RaisePropertyChanged(nameof(OKText));
			}
		}

		public string CancelText
		{
			get { return _cancelText; }
			set
			{
				_cancelText = value;
				RaisePropertyChanged(nameof(CancelText));
			}
		}
		#endregion

		public CheckoutFailureViewModel(iSessionService sessionService, iLanguageService languageService)
		{
			this.sessionService = sessionService;
			this.languageService = languageService;
			OKCommand = new RelayCommand(OK, false);
			CancelCommand = new RelayCommand(Cancel, false);
			ViewLoadedCommand = new RelayCommand(ViewLoaded, false);
			ViewUnloadedCommand = new RelayCommand(ViewUnloaded, false);
		}

		private void ViewLoaded()
		{
			// Each text comes from the language service under a fixed key and is upper-cased
			// there.
			CheckoutFailureMessage = languageService.GetValueToUpper("CHECKOUT_FAILURE");
			OKText = languageService.GetValueToUpper("OK");
			CancelText = languageService.GetValueToUpper("CANCEL");
		}

		private void ViewUnloaded()
		{
			
		}

		private void OK()
		{
			// OK leaves the session's activities as they are; the message carries no control type,
			// only the "OK" notification.
			this.MessengerInstance.Send<NotificationMessage<DialogWindowMessage>>(
				new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage(), "OK"));
		}

		private void Cancel()
		{
			// Resetting first means any handler of the "Cancel" message already sees the session
			// without its activities.
			sessionService.ResetActivities();
			this.MessengerInstance.Send<NotificationMessage<DialogWindowMessage>>(
				new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage(), "Cancel"));
		}
	}
}
