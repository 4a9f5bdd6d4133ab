/*
 * Drives the add-cash screen of a stored-value account: while it is shown, inserted bills are
 * added through a cash-reload activity and the screen shows the running total and balance.
 * InfoTransaction must be set before the view loads, since ViewLoaded reads its balance and passes
 * it to the activity. ViewLoaded fills the messages, subscribes to BillInserted and starts Reload.
 * Each bill event rewrites the messages, and ViewUnloaded removes the handler. Done chooses the
 * next dialog by whether any money was taken, then calls EndReload.
 */
using CreditHandler;
using DeviceService.Devices;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System.Windows;
using System.Windows.Input;
using NLog;
using Discover.Ui.Model;
using Discover.Ui.Activities;
using Discover.Ui.View;
using SessionService;
using LanguageService;
using Discover.Ui.Helpers;

namespace Discover.Ui.ViewModel
{
  public class StoredValueAddCashViewModel : GalaSoft.MvvmLight.ViewModelBase
  {

    private iSessionService sessionService;
    private iCreditHandlerService creditHandlerService;

    private iStoredValueCashReloadActivity storedValueCashReloadActivity;
    private iLanguageService languageService;

    #region Constructor
        public StoredValueAddCashViewModel(SessionService.iSessionService sessionService,
      CreditHandler.iCreditHandlerService creditHandlerService,  LanguageService.iLanguageService languageService)
    {
      this.sessionService = sessionService;
      this.creditHandlerService = creditHandlerService;
      this.languageService = languageService;

      this.DoneCommand = new RelayCommand<object>(Done);
      this.ViewLoadedCommand = new RelayCommand(ViewLoaded);
      this.ViewUnloadedCommand = new RelayCommand(ViewUnloaded);
    }

        
        #endregion

    #region View Commands

    public ICommand ViewLoadedCommand { get; private set; }

    public ICommand ViewUnloadedCommand { get; private set; }

    #endregion

    #region Properties

    public ICommand DoneCommand { get; private set; }

    /// <summary>
    /// Set by the manage-account screen before this view is shown; a null value makes ViewLoaded
    /// throw when it reads the balance.
    /// </summary>
    public TransactionDto InfoTransaction { get; set; }

    private string _addCashMessage;

    /// <summary>
    /// Sets and gets the AddCashMessage property.
    /// Changes to that property's value raise the PropertyChanged event. 
    /// </summary>
    public string AddCashMessage
    {
      get
      {
        return _addCashMessage;
      }
      set
      {
        _addCashMessage = value;
        RaisePropertyChanged("AddCashMessage");
      }
    }

    private string _addCashMessage1;

    /// <summary>
    /// Sets and gets the AddCashMessage1 property.
    /// Changes to that property's value raise the PropertyChanged event. 
    /// </summary>
    public string AddCashMessage1
    {
      get
      {
        return _addCashMessage1;
      }
      set
      {
        _addCashMessage1 = value;
        RaisePropertyChanged("AddCashMessage1");
      }
    }


    private string _addCashMessage2;

    /// <summary>
    /// Sets and gets the AddCashMessage2 property.
    /// Changes to that property's value raise the PropertyChanged event. 
    /// </summary>
    public string AddCashMessage2
    {
      get
      {
        return _addCashMessage2;
      }
      set
      {
        _addCashMessage2 = value;
        RaisePropertyChanged("AddCashMessage2");
      }
    }


    private string _doneText;

    /// <summary>
    /// Sets and gets the DoneText property.
    /// Changes to that property's value raise the PropertyChanged event. 
    /// </summary>
    public string DoneText
    {
      get
      {
        return _doneText;
      }
      set
      {
        _doneText = value;
        RaisePropertyChanged("DoneText");
      }
    }

    #endregion

    #region View Commands

    /// <summary>
    /// Called when our view is loaded
    /// </summary>
    private void ViewLoaded()
    {
      AddCashMessage = string.Format(languageService.GetValueToUpper("STORED_VALUE_CARD_ADD_CASH"), creditHandlerService.GetStoredValueName());
      // Before any bill is inserted the reload total is shown as zero, formatted in the current
      // culture's currency; with en-US, for example, this line shows $0.00.
      AddCashMessage1 = string.Format(languageService.GetValueToUpper("STORED_VALUE_CARD_ADD_CASH1"), decimal.Zero.ToString("c"));
      AddCashMessage2 = string.Format(languageService.GetValueToUpper("STORED_VALUE_CARD_ADD_CASH2"), InfoTransaction.StoredValueInfo.Balance.ToString("c"));
      DoneText = languageService.GetValueToUpper("DONE");
      // The activity is fetched on every load. The transaction is handed to it before the handler
      // is attached and Reload is called, so the activity holds the transaction before any bill
      // can be reported.
      storedValueCashReloadActivity = sessionService.GetActivity<iStoredValueCashReloadActivity>(true);
      storedValueCashReloadActivity.SetInfoTransaction(InfoTransaction);
      storedValueCashReloadActivity.BillInserted += StoredValueCashReloadActivity_BillInserted;
      storedValueCashReloadActivity.Reload();
      
    }

        private void ViewUnloaded()
    {
      // The chained assignment clears all three messages, while DoneText is kept.
      AddCashMessage = AddCashMessage1 = AddCashMessage2 = string.Empty;

      // Removing the handler stops bill events from rewriting this view model after the screen
      // closes. It also keeps handlers from piling up if the same activity instance is returned on
      // the next load.
      storedValueCashReloadActivity.BillInserted -= StoredValueCashReloadActivity_BillInserted;
    }

    #endregion

    #region iCreditHandlerServices

    private void StoredValueCashReloadActivity_BillInserted(object sender, TransactionDto e)
    {

      // Runs the updates on the application dispatcher so the bound properties change on the UI
      // thread, whichever thread raised the event; Invoke blocks that thread until they are done.
      Application.Current.Dispatcher.Invoke(() =>
      {
        AddCashMessage = string.Format(languageService.GetValueToUpper("STORED_VALUE_CARD_ADD_CASH"), creditHandlerService.GetStoredValueName());
        // The first line shows the activity's running total, and the balance below comes from the
        // event's transaction, not from InfoTransaction.
        AddCashMessage1 = string.Format(languageService.GetValueToUpper("STORED_VALUE_CARD_ADD_CASH1"), storedValueCashReloadActivity.GetTotalReloadAmount().ToString("c"));
        AddCashMessage2 = string.Format(languageService.GetValueToUpper("STORED_VALUE_CARD_ADD_CASH2"), e.StoredValueInfo.Balance.ToString("c"));
      });
    }

    #endregion

    #region Command Methods

    private void Done(object obj)
    {

      // A positive reload total leads to the processing dialog with a timeout of 5000. A total of
      // zero or less returns to the manage-account dialog with a timeout of 10000.
      if (storedValueCashReloadActivity.GetTotalReloadAmount() > 0)
      {
        MessengerInstance.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage<DialogWindowMessage>(new DialogWindowMessage()
        {
          UserControlType = typeof(AddCashProcessingControl),
          DialogTimeout = new DialogTimeoutMessage() { Timeout = 5000 }
        }, "AddCashProcessing"));
      }
      else
      {
        MessengerInstance.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage<DialogWindowMessage>(new DialogWindowMessage()
        {
          UserControlType = typeof(StoredValueManageAccountControl),
          DialogTimeout = new DialogTimeoutMessage() { Timeout = 10000 }
        }, "ManageAccount"));
      }
      // EndReload runs after the message is sent, in both branches.
      storedValueCashReloadActivity.EndReload();
            
    }
    #endregion
  }
}
