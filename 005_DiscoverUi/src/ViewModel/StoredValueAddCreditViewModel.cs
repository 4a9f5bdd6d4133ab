/*
 * Shows up to four preset credit reload amounts for a stored-value account and passes the chosen
 * one on to the card-swipe step. The amounts come from one comma-separated setting read on every
 * load. Each of the four slots gets the raw entry, a currency text and a visibility. AddCredit
 * parses the chosen entry, hands it and InfoTransaction to the shared
 * AddCreditPresentCardViewModel and asks the dialog host for the swipe control. Cancel returns to
 * the manage-account control. The manage-account screen sets InfoTransaction before this one
 * opens.
 */
using CreditHandler;
using DeviceService;
using ConfigurationService;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Input;
using NLog;
using Discover.Ui.Model;
using Discover.Ui.Activities;
using SessionService;
using Discover.Ui.View;
using LanguageService;
using Discover.Ui.Helpers;

namespace Discover.Ui.ViewModel
{
  public class StoredValueAddCreditViewModel : GalaSoft.MvvmLight.ViewModelBase
  {


    #region Constructor

        public StoredValueAddCreditViewModel(LanguageService.iLanguageService languageService, ConfigurationService.iConfigurationService discoverConfig)
    {
      this.languageService = languageService;
      this.discoverConfig = discoverConfig;
      this.CancelCommand = new RelayCommand(Cancel);
      this.AddCreditCommand = new RelayCommand<string>(AddCredit);
      this.ViewLoadedCommand = new RelayCommand(Loaded);

    }

        #endregion

    #region Properties

    public ICommand CancelCommand { get; private set; }

    public ICommand AddCreditCommand { get; private set; }

    /// <summary>
    /// Each slot keeps three values: Text is the currency label, Amount is the raw setting entry in
    /// its original text, and Visibility decides whether the slot is shown.
    /// </summary>
    private string addCredit1Text;
    private Visibility addCredit1Visibility;
    private string addCredit1Amount;
    private string addCredit2Text;
    private Visibility addCredit2Visibility;
    private string addCredit2Amount;
    private string addCredit3Text;
    private Visibility addCredit3Visibility;
    private string addCredit3Amount;
    private string addCredit4Text;
    private Visibility addCredit4Visibility;
    private string addCredit4Amount;
    private string _cancelText;
    private string _svAddCreditText;

    private LanguageService.iLanguageService languageService;
    private ConfigurationService.iConfigurationService discoverConfig;

    public string AddCredit1Text
    {
      get
      {
        return addCredit1Text;
      }
      set
      {
        addCredit1Text = value;
        RaisePropertyChanged("AddCredit1Text");
      }
    }

    public Visibility AddCredit1Visibility
    {
      get
      {
        return addCredit1Visibility;
      }
      set
      {
        addCredit1Visibility = value;
        RaisePropertyChanged("AddCredit1Visibility");
      }

    }

    public string AddCredit1Amount
    {
      get
      {
        return addCredit1Amount;
      }
      set
      {
        addCredit1Amount = value;
        RaisePropertyChanged("AddCredit1Amount");
      }
    }

    public string AddCredit2Text
    {
      get
      {
        return addCredit2Text;
      }
      set
      {
        addCredit2Text = value;
        RaisePropertyChanged("AddCredit2Text");
      }
    }

    public Visibility AddCredit2Visibility
    {
      get
      {
        return addCredit2Visibility;
      }
      set
      {
        addCredit2Visibility = value;
        RaisePropertyChanged("AddCredit2Visibility");
      }
    }

    public string AddCredit2Amount
    {
      get
      {
        return addCredit2Amount;
      }
      set
      {
        addCredit2Amount = value;
        RaisePropertyChanged("AddCredit2Amount");
      }
    }

    public string AddCredit3Text
    {
      get
      {
        return addCredit3Text;
      }
      set
      {
        addCredit3Text = value;
        RaisePropertyChanged("AddCredit3Text");
      }
    }

    public Visibility AddCredit3Visibility
    {
      get
      {
        return addCredit3Visibility;
      }
      set
      {
        addCredit3Visibility = value;
        RaisePropertyChanged("AddCredit3Visibility");
      }
    }

    public string AddCredit3Amount
    {
      get
      {
        return addCredit3Amount;
      }
      set
      {
        addCredit3Amount = value;
        RaisePropertyChanged("AddCredit3Amount");
      }
    }

    public string AddCredit4Text
    {
      get
      {
        return addCredit4Text;
      }
      set
      {
        addCredit4Text = value;
        RaisePropertyChanged("AddCredit4Text");
      }
    }

    public Visibility AddCredit4Visibility
    {
      get
      {
        return addCredit4Visibility;
      }
      set
      {
        addCredit4Visibility = value;
        RaisePropertyChanged("AddCredit4Visibility");
      }
    }

    public string AddCredit4Amount
    {
      get
      {
        return addCredit4Amount;
      }
      set
      {
        addCredit4Amount = value;
        RaisePropertyChanged("AddCredit4Amount");
      }
    }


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
    /// Sets and gets the SVAddCreditText property.
    /// Changes to that property's value raise the PropertyChanged event. 
    /// </summary>
    public string SVAddCreditText
    {
      get
      {
        return _svAddCreditText;
      }
      set
      {
        _svAddCreditText = value;
        RaisePropertyChanged("SVAddCreditText");
      }
    }

    /// <summary>
    /// This class reads nothing from the transaction; it is only passed on to the present-card view
    /// model in AddCredit.
    /// </summary>
    public TransactionDto InfoTransaction { get; set; }

        private readonly Logger logger = LogManager.GetCurrentClassLogger();

    #endregion

    #region View Commands

    public ICommand ViewLoadedCommand { get; private set; }

    public ICommand ViewUnloadedCommand { get; private set; }

    private void Loaded()
    {
      CancelText = languageService.GetValueToUpper("CANCEL");
      SVAddCreditText = languageService.GetValueToUpper("STORED_VALUE_ADD_CREDIT");
      // Texts and amounts are read again on each load, so a changed setting shows the next time
      // the screen opens.
      LoadAmounts(discoverConfig.GetValue(SettingNames.CREDITHANDLER_CREDITHANDLERCCRELOADAMOUNTS));
    }

   private void LoadAmounts(string amountsSetting)
    {
      // With a null or empty setting nothing changes, and the four slots keep the texts, amounts
      // and visibilities they already had.
      if (!string.IsNullOrEmpty(amountsSetting))
      {
        // Trim removes only the outer whitespace of the whole setting. Spaces around single
        // entries are still accepted, because decimal.TryParse with default styles allows leading
        // and trailing white space. Example: "5, 10,abc" gives three entries. Slots one and two
        // show 5 and 10 as currency; slot three fails to parse and slot four has no entry, so both
        // are hidden. Entries beyond the fourth are ignored.
        var amounts = amountsSetting.Trim().Split(new char[] { ',' });
        if (amounts.Length >= 1 && decimal.TryParse(amounts[0], out decimal amount1))
        {
          AddCredit1Amount = amounts[0];
          AddCredit1Text = amount1.ToString("c");
          AddCredit1Visibility = Visibility.Visible;
        }
        else
        {
          // Hidden, unlike Collapsed, keeps the slot's layout space while its button is not shown.
          AddCredit1Visibility = Visibility.Hidden;
        }

        if (amounts.Length >= 2 && decimal.TryParse(amounts[1], out decimal amount2))
        {
          AddCredit2Amount = amounts[1];
          AddCredit2Text = amount2.ToString("c");
          AddCredit2Visibility = Visibility.Visible;
        }
        else
        {
          AddCredit2Visibility = Visibility.Hidden;
        }

        if (amounts.Length >= 3 && decimal.TryParse(amounts[2], out decimal amount3))
        {
          AddCredit3Amount = amounts[2];
          AddCredit3Text = amount3.ToString("c");
          AddCredit3Visibility = Visibility.Visible;
        }
        else
        {
          AddCredit3Visibility = Visibility.Hidden;
        }

        // The fourth slot follows the same rule as the first three, and there is no fifth slot.
        if (amounts.Length >= 4 && decimal.TryParse(amounts[3], out decimal amount4))
        {
          AddCredit4Amount = amounts[3];
          AddCredit4Text = amount4.ToString("c");
          AddCredit4Visibility = Visibility.Visible;
        }
        else
        {
          AddCredit4Visibility = Visibility.Hidden;
        }
      }
    }

        #endregion

    #region Command Methods
    /// <summary>
    /// Returns to the manage-account control and sets no DialogTimeout, unlike the dialogs sent
    /// from the add-cash screen.
    /// </summary>
    private void Cancel()
    {
      MessengerInstance.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage<DialogWindowMessage>(new DialogWindowMessage()
      {
        UserControlType = typeof(StoredValueManageAccountControl),

      }, "StoredValueManageAccount"));
    }

    private void AddCredit(string amount)
    {
      // SimpleIoc's default instance is shared, so the amount and transaction set here are what
      // the present-card view finds when the message below shows it.
      AddCreditPresentCardViewModel vmAddCreditPresentCard = SimpleIoc.Default.GetInstance<AddCreditPresentCardViewModel>();
      // decimal.Parse uses the current culture, like the TryParse in LoadAmounts, so an amount
      // taken from a visible slot parses here as well.
      vmAddCreditPresentCard.SetAmount(decimal.Parse(amount));
      vmAddCreditPresentCard.InfoTransaction = InfoTransaction;
      MessengerInstance.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage<DialogWindowMessage>(new DialogWindowMessage()
      {
        UserControlType = typeof(AddCreditPresentCardControl),

      }, "AddCreditSwipeCard"));
    }
    #endregion
  }
}
