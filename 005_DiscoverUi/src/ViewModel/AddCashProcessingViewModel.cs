/*
 * Shows a processing message while a cash reload runs and routes its outcome. On load it
 * subscribes to the reload activity's success and failure events and to dialog timeout messages.
 * Failure opens the cash failure dialog, while success or a timeout returns to the stored value
 * activity; a timeout first sets the reload activity offline. No reload is started here, so the
 * view only waits for the activity's events. ViewUnloaded removes every subscription and relies on
 * ViewLoaded having set the activity.
 */
using System.Windows;
using System.Windows.Input;

using CreditHandler;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using DatabaseService;
using DeviceService;
using LanguageService;
using MiddlewareService;
using SessionService;

using Discover.Ui.Activities;
using Discover.Ui.Model;
using Discover.Ui.View;

namespace Discover.Ui.ViewModel
{
   public class AddCashProcessingViewModel : ViewModelBase
   {
      public ICommand ViewLoadedCommand { get; private set; }
      public ICommand ViewUnloadedCommand { get; private set; }

      private string messageText;
      public string MessageText
      {
         get { return messageText; }
         set
         {
            messageText = value;
            RaisePropertyChanged("MessageText");
         }
      }

      private iStoredValueCashReloadActivity storedValueCashReloadActivity;
      private iSessionService sessionService;
      
      private iLanguageService languageService;

      public AddCashProcessingViewModel(
         iSessionService session, 
         iLanguageService languageService)
      {
         sessionService = session;
         
         this.languageService = languageService;

         ViewLoadedCommand = new RelayCommand(ViewLoaded);
         ViewUnloadedCommand = new RelayCommand(ViewUnloaded);
      }

      private void ViewLoaded()
      {
         // Dialog timeout messages reach this view model only between load and unload.
         MessengerInstance.Register<NotificationMessage<DialogTimeoutMessage>>(this, DialogueTimedOut);
         
         storedValueCashReloadActivity = sessionService.GetActivity<iStoredValueCashReloadActivity>(true);
         storedValueCashReloadActivity.CashReloadSuccess += StoredValueCashReloadActivity_CashReloadSuccess;
         storedValueCashReloadActivity.CashReloadFailure += StoredValueCashReloadActivity_CashReloadFailure;

         MessageText = languageService.GetValueToUpper("PROCESSING_CASH_RELOAD_TRANSACTION");
      }

      private void ViewUnloaded()
      {
         MessengerInstance.Unregister<NotificationMessage<DialogTimeoutMessage>>(this, DialogueTimedOut);
         // Without removing these handlers, the activity would keep calling this view model after
         // its view is gone.
         storedValueCashReloadActivity.CashReloadSuccess -= StoredValueCashReloadActivity_CashReloadSuccess;
         storedValueCashReloadActivity.CashReloadFailure -= StoredValueCashReloadActivity_CashReloadFailure;
      }

      /// <summary>
      /// Activity events are passed to the UI dispatcher before the dialog message is sent, because
      /// the dialog change touches WPF.
      /// </summary>
      private void StoredValueCashReloadActivity_CashReloadFailure(object sender, CreditHandler.TransactionDto e)
      {
         Application.Current.Dispatcher.Invoke(() =>
         {
            MessengerInstance.Send(
               new NotificationMessage<DialogWindowMessage>(
                  new DialogWindowMessage { UserControlType = typeof(AddCashFailureControl) }, "AddCashFailure"));
         });
      }

      private void StoredValueCashReloadActivity_CashReloadSuccess(object sender, CreditHandler.TransactionDto e)
      {
         Application.Current.Dispatcher.Invoke(() =>
         {
            sessionService.GetActivity<iStoredValueActivity>(showViewOnLoad: true).GetInfo(true);
         });
      }

      /// <summary>
      /// On a dialog timeout the reload is set offline before the user is returned to the refreshed
      /// stored value view.
      /// </summary>
      public void DialogueTimedOut(NotificationMessage<DialogTimeoutMessage> msg)
      {
         Application.Current.Dispatcher.Invoke(() =>
         {
            storedValueCashReloadActivity.SetOffline();
            sessionService.GetActivity<iStoredValueActivity>(showViewOnLoad: true).GetInfo(true);
         });
      }
   }
}
