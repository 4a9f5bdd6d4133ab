/*
 * Runs a credit reload behind a processing message and decides which dialog follows. Loaded
 * subscribes to the reload activity's success and failure events and to dialog timeout messages,
 * then starts the reload; Unloaded removes those subscriptions. Success hands the transaction to
 * the shared AddCreditSuccessViewModel and opens the success dialog, and failure opens the credit
 * failure dialog. On a timeout, the credit handler decides whether the transaction is treated as
 * approved offline or marked timed out. Every outcome is handled on the UI dispatcher.
 */
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;

using CreditHandler;
using LanguageService;
using SessionService;

using Discover.Ui.Activities;
using Discover.Ui.Model;
using Discover.Ui.View;

namespace Discover.Ui.ViewModel
{
   public class AddCreditProcessingViewModel : ViewModelBase
   {
      public ICommand ViewLoadedCommand { get; private set; }
      public ICommand ViewUnloadedCommand { get; private set; }
      
      #region Property Members
      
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
      
      private iLanguageService languageService;
      private iSessionService sessionService;
      private iCreditHandlerService creditHandlerService;
      
      private iStoredValueCreditReloadActivity storedValueCreditReloadActivity;

      public AddCreditProcessingViewModel(
         iSessionService sessionService, 
         iCreditHandlerService creditHandlerService, 
         iLanguageService languageService)
      {
         this.languageService = languageService;
         this.sessionService = sessionService;
         this.creditHandlerService = creditHandlerService;

         ViewLoadedCommand = new RelayCommand(Loaded);
         ViewUnloadedCommand = new RelayCommand(Unloaded);
      }

      private void Loaded()
      {
         // The English fallback is used when the language key returns null.
         MSGText = languageService.GetValueToUpper("PROCESSING_CREDIT_TRANSACTION") ?? "PROCESSING CREDIT TRANSACTION . . .";

         MessengerInstance.Register<NotificationMessage<DialogTimeoutMessage>>(this, DialogueTimedOut);
         storedValueCreditReloadActivity = sessionService.GetActivity<iStoredValueCreditReloadActivity>(true);
         storedValueCreditReloadActivity.CreditReloadSuccess += StoredValueCreditReloadActivity_CreditReloadSuccess;
         storedValueCreditReloadActivity.CreditReloadFailure += StoredValueCreditReloadActivity_CreditReloadFailure;

         // Reload is called only after the handlers are attached, so an outcome raised during or
         // right after the call is not missed.
         storedValueCreditReloadActivity.Reload();
      }

      private void Unloaded()
      {
         // Unloaded expects Loaded to have run, since the activity field is set only there.
         MessengerInstance.Unregister<NotificationMessage<DialogTimeoutMessage>>(this, DialogueTimedOut);
         storedValueCreditReloadActivity.CreditReloadSuccess -= StoredValueCreditReloadActivity_CreditReloadSuccess;
         storedValueCreditReloadActivity.CreditReloadFailure -= StoredValueCreditReloadActivity_CreditReloadFailure;
      }

      private void StoredValueCreditReloadActivity_CreditReloadFailure(object sender, CreditHandler.TransactionDto e)
      {
         // The failure dialog message is sent through the UI dispatcher, because the activity's
         // events may arrive on another thread.
         Application.Current.Dispatcher.Invoke(() =>
         {
            MessengerInstance.Send(
               new GalaSoft.MvvmLight.Messaging.NotificationMessage<DialogWindowMessage>(
                  new DialogWindowMessage { UserControlType = typeof(AddCreditFailureControl) },
                  "AddCreditFailureControl"));
         });
      }

      private void StoredValueCreditReloadActivity_CreditReloadSuccess(object sender, CreditHandler.TransactionDto e)
      {
         Application.Current.Dispatcher.Invoke(() =>
         {
            // display results
            SimpleIoc.Default.GetInstance<AddCreditSuccessViewModel>().Transaction = e;
            // The transaction is stored on the container's AddCreditSuccessViewModel before the
            // message is sent, so the success control can read it when shown. The message carries
            // a 10000 ms timeout.
            MessengerInstance.Send(
               new GalaSoft.MvvmLight.Messaging.NotificationMessage<DialogWindowMessage>(
                  new DialogWindowMessage
                  {
                     UserControlType = typeof(AddCreditSuccessControl),
                     DialogTimeout = new DialogTimeoutMessage { Timeout = 10000 }
                  },
                  "AddCreditSuccess"));
         });
      }
      
      /// <summary>
      /// On a dialog timeout, the credit handler decides from the pending transaction whether it
      /// may complete offline. If it may, the transaction goes to the success view model, the
      /// activity is set offline and the success dialog opens as for a normal approval. If it may
      /// not, the activity marks the transaction timed out and the failure dialog opens.
      /// </summary>
      private void DialogueTimedOut(NotificationMessage<DialogTimeoutMessage> msg)
      {
         Application.Current.Dispatcher.Invoke(() =>
         {
            if (creditHandlerService.CanRunOffline(storedValueCreditReloadActivity.Transaction))
            {
               // Assume credit reload approved
               SimpleIoc.Default.GetInstance<AddCreditSuccessViewModel>().Transaction = storedValueCreditReloadActivity.Transaction;
               storedValueCreditReloadActivity.SetOffline();

               MessengerInstance.Send(
                  new GalaSoft.MvvmLight.Messaging.NotificationMessage<DialogWindowMessage>(
                     new DialogWindowMessage
                     {
                        UserControlType = typeof(AddCreditSuccessControl),
                        DialogTimeout = new DialogTimeoutMessage { Timeout = 10000 }
                     },
                     "AddCreditSuccess"));
            }
            else
            {
               storedValueCreditReloadActivity.SetTransactionTimedOut();

               MessengerInstance.Send(
                  new GalaSoft.MvvmLight.Messaging.NotificationMessage<DialogWindowMessage>(
                     new DialogWindowMessage { UserControlType = typeof(AddCreditFailureControl) }, "AddCreditFailure"));
            }
         });
      }
   }
}
