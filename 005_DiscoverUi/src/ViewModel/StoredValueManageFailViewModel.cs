/*
 * Backs the screen shown when a stored-value account could not be loaded. On load it fills the
 * localized failure and cancel texts, and its cancel command sends the user back to the
 * stored-value input control through the messenger.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Discover.Ui.Model;
using System.Windows;
using System.Windows.Input;
using Discover.Ui.View;
using LanguageService;

namespace Discover.Ui.ViewModel
{
  public class StoredValueManageFailViewModel : GalaSoft.MvvmLight.ViewModelBase
  {


    private string _cancelText;
    private string _loadFailureText;
        private iLanguageService languageService;

    #region Constructor

        public StoredValueManageFailViewModel(LanguageService.iLanguageService languageService)
    {
      this.languageService = languageService;
      this.CancelCommand = new RelayCommand<object>(Cancel);
      // There is no unload command, so the texts keep their last values until the next load
      // replaces them.
      this.ViewLoadedCommand = new RelayCommand(ViewLoaded);

        }

        #endregion

    #region Properties
        public ICommand CancelCommand { get; private set; }
    /// <summary>
    /// Sets and gets the CancelText property.
    /// Changes to that property's value raise the PropertyChanged event. 
    /// </summary>
    public string CancelText
    {
      get
      {
        return _cancelText;
      }
      set
      {
    

        _cancelText = value;
        RaisePropertyChanged("CancelText");
      }
    }

    /// <summary>
    /// Sets and gets the LoadFailureText property.
    /// Changes to that property's value raise the PropertyChanged event. 
    /// </summary>
    public string LoadFailureText
    {
      get
      {
        return _loadFailureText;
      }
      set
      {
        _loadFailureText = value;
        RaisePropertyChanged("LoadFailureText");
      }
    }

    #endregion

    #region View Commands

    public ICommand ViewLoadedCommand { get; private set; }

    #endregion
    /// <summary>
    /// Texts are looked up on each load, so a change of language shows the next time the screen
    /// appears.
    /// </summary>
    private void ViewLoaded()
    {
      CancelText = languageService.GetValueToUpper("CANCEL");
      LoadFailureText = languageService.GetValueToUpper("STORED_VALUE_ACCOUNT_LOAD_FAILURE");
    }

    #region Command Methods


    private void Cancel(object obj)
    {
      // The message is sent through Invoke on the application dispatcher, so recipients handle it
      // on the UI thread and Cancel returns only after they have run.
      Application.Current.Dispatcher.Invoke(() =>
      {
      MessengerInstance.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage<DialogWindowMessage>(new DialogWindowMessage()
      {
        UserControlType = typeof(StoredValueManageUserInputControl)
          
      }, "StoredValueManageUserInput"));
      });
    }
    #endregion
  }
}
