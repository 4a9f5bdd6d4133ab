/*
 * Shows the failure message for a cash reload and sends the user back to the stored value account
 * on Cancel. The texts come upper-cased from the language service when the view loads, and Cancel
 * reopens the stored value activity with its view shown.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using AlertService;
using CreditHandler;
using DatabaseService;
using LanguageService;
using MiddlewareService;
using SessionService;

using Discover.Ui.Activities;
using Discover.Ui.View;

namespace Discover.Ui.ViewModel
{
   public class AddCashFailureViewModel : ViewModelBase
   {
      public ICommand ViewLoadedCommand { get; private set; }
      public ICommand CancelCommand { get; private set; }

      private string addCashFailureText;
      public string AddCashFailureText
      {
         get { return addCashFailureText; }
         set
         {
            addCashFailureText = value;
            RaisePropertyChanged("AddCashFailureText");
         }
      }

      private string cancelText;
      public string CancelText
      {
         get { return cancelText; }
         set
         {
            this.cancelText = value;
            this.RaisePropertyChanged("CancelText");
         }
      }
      
      private iSessionService sessionService;
      private iLanguageService languageService;
      

      public AddCashFailureViewModel(
         iSessionService sessionService, iLanguageService languageService)
      {
         this.sessionService = sessionService;
         this.languageService = languageService;

         CancelCommand = new RelayCommand<object>(Cancel);
         ViewLoadedCommand = new RelayCommand(ViewLoaded);
      }
      
      private void ViewLoaded()
      {
         // The ADD_CASH_FAILURE text receives a line break as its {0} placeholder, so the message
         // can span lines.
         AddCashFailureText = string.Format(languageService.GetValueToUpper("ADD_CASH_FAILURE"), Environment.NewLine);
         CancelText = languageService.GetValueToUpper("CANCEL");
      }
      
      private void Cancel(object obj)
      {
         // The command argument is not used. On the UI dispatcher, the stored value activity is
         // fetched with its view shown and refreshed by GetInfo(true).
         Application.Current.Dispatcher.Invoke(() => 
         {
            sessionService.GetActivity<iStoredValueActivity>(showViewOnLoad: true).GetInfo(true);
         });
      }
   }
}
