/*
 * Dialog shown after a failed credit reload, offering Retry or Cancel. Its texts come upper-cased
 * from the language service when the view loads, with English fallbacks when a key returns null.
 * Retry reopens the stored value activity and refreshes it, and Cancel sends a message that opens
 * the account management control.
 */
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

using LanguageService;
using SessionService;

using Discover.Ui.Activities;
using Discover.Ui.Model;
using Discover.Ui.View;
using AlertService;

namespace Discover.Ui.ViewModel
{
   public class AddCreditFailureViewModel : ViewModelBase
   {
      public ICommand ViewLoadedCommand { get; private set; }
      public ICommand RetryCommand { get; set; }
      public ICommand CancelCommand { get; set; }

      #region MSGText
      private string _msgText;
      public string MSGText
      {
         get { return _msgText; }
         set
         {
            _msgText = value;
            RaisePropertyChanged("MSGText");
         }
      }
      #endregion
      
      private string _retryText;
      public string RetryText
      {
         get { return _retryText; }
         set
         {
            _retryText = value;
            RaisePropertyChanged("RetryText");
         }
      }

      private string _cancelText;
      public string CancelText
      {
         get { return _cancelText; }
         set
         {
            _cancelText = value;
            RaisePropertyChanged("CancelText");
         }
      }

      private iSessionService sessionService;
      
      private iLanguageService languageService;

      public AddCreditFailureViewModel(
         iSessionService sessionService,
         iLanguageService languageService)
      {
         this.sessionService = sessionService;
         this.languageService = languageService;
         
         CancelCommand = new RelayCommand(Cancel);
         RetryCommand = new RelayCommand(Retry);
         ViewLoadedCommand = new RelayCommand(ViewLoaded);
      }

      private void ViewLoaded()
      {
         // The ?? fallback applies only when GetValueToUpper returns null; an empty string is
         // shown as it is.
         MSGText = languageService.GetValueToUpper("ADD_CREDIT_FAILURE") ?? "SORRY, AN ERROR HAS OCCURRED WHILE PROCESSING YOUR TRANSACTION.  PRESS RETRY TO ATTEMPT ANOTHER RELOAD OR PRESS CANCEL TO EXIT.";
         RetryText = languageService.GetValueToUpper("RETRY") ?? "RETRY";
         CancelText = languageService.GetValueToUpper("CANCEL") ?? "CANCEL";
      }
      
      private void Cancel()
      {
         // Cancel changes views by message rather than through the session: the message carries
         // StoredValueManageAccountControl as the control to show and "Cancel" as its
         // notification.
         MessengerInstance.Send(
            new GalaSoft.MvvmLight.Messaging.NotificationMessage<DialogWindowMessage>(
               new DialogWindowMessage { UserControlType = typeof(StoredValueManageAccountControl) }, "Cancel"));
      }

      private void Retry()
      {
         // Retry goes back to the stored value activity with its view shown and refreshes it with
         // GetInfo(true).
         sessionService.GetActivity<iStoredValueActivity>(showViewOnLoad: true).GetInfo(true);
      }
   }
}
