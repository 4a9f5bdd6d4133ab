/*
 * Backs the stored-value account menu, which greets the customer with the current balance and
 * offers add cash, add credit and promo-code redemption. Each option hands the account's
 * transaction to another view model and asks the dialog host for its control. On load it takes the
 * stored-value activity from the session, builds the welcome text and sets each option's grid row
 * to zero or one star to hide or show it. The target screens rely on InfoTransaction being set
 * before the message that shows them. Cancel completes the activity and closes the dialog.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Discover.Ui.Model;
using SessionService;
using CreditHandler;
using GalaSoft.MvvmLight.Ioc;
using Discover.Ui.Activities;
using Discover.Ui.View;
using DeviceService;
using DeviceService.Devices;
using LanguageService;
using Discover.Ui.Helpers;

namespace Discover.Ui.ViewModel
{
  public class StoredValueManageAccountViewModel : GalaSoft.MvvmLight.ViewModelBase
  {


    #region Constructor

        public StoredValueManageAccountViewModel(SessionService.iSessionService sessionService,
      DeviceService.iDeviceService deviceService,
      iCreditHandlerService creditHandlerService,
      iLanguageService languageService)
    {
      this.languageService = languageService;
      this.sessionService = sessionService;
      this.deviceService = deviceService;
      this.creditHandlerService = creditHandlerService;
      this.CancelCommand = new RelayCommand<object>(Cancel);
      this.AddCreditCommand = new RelayCommand<object>(AddCredit);
            this.RedeemPromoCodeCommand = new RelayCommand<Object>(RedeemPromoCode);
            this.AddCashCommand = new RelayCommand<Object>(AddCash);

      this.ViewLoadedCommand = new RelayCommand(Loaded);
      this.ViewUnloadedCommand = new RelayCommand(Unloaded);

        }

        #endregion

    #region View Commands

    public ICommand ViewLoadedCommand { get; private set; }

    public ICommand ViewUnloadedCommand { get; private set; }

    #endregion

    #region Properties

    private String welcomeMsg;
        /// <summary>
        /// Row heights bound to the view's grid: zero star takes no space and hides the option, and
        /// one star shares the remaining height with the other visible rows.
        /// </summary>
        private GridLength addCashRow;
        private GridLength addCreditRow;
        private GridLength redeemPromoCodesRow;

    public String WelcomeMsg
    {
      get { return welcomeMsg; }
      set { welcomeMsg = value; RaisePropertyChanged("WelcomeMsg"); }
    }

    public GridLength AddCashRow
        {
            get { return addCashRow; }
            set { addCashRow = value; RaisePropertyChanged("AddCashRow"); }
        }

    public GridLength AddCreditRow
        {
            get { return addCreditRow; }
            set { addCreditRow = value; RaisePropertyChanged("AddCreditRow"); }
        }

    public GridLength RedeemPromoCodesRow
        {
            get { return redeemPromoCodesRow; }
            set { redeemPromoCodesRow = value; RaisePropertyChanged("RedeemPromoCodesRow"); }
    }


    private string _cancelText;
    private string _redeemPromoText;
    private string _addCreditText;
    private string _addCashText;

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
    /// Sets and gets the RedeemPromoText property.
    /// Changes to that property's value raise the PropertyChanged event. 
    /// </summary>
    public string RedeemPromoText
    {
      get
      {
        return _redeemPromoText;
      }
      set
      {
        _redeemPromoText = value;
        RaisePropertyChanged("RedeemPromoText");
      }
    }

    /// <summary>
    /// Sets and gets the AddCreditText property.
    /// Changes to that property's value raise the PropertyChanged event. 
    /// </summary>
    public string AddCreditText
    {
      get
      {
        return _addCreditText;
      }
      set
      {
        _addCreditText = value;
        RaisePropertyChanged("AddCreditText");
      }
    }

    /// <summary>
    /// Sets and gets the AddCashText property.
    /// Changes to that property's value raise the PropertyChanged event. 
    /// </summary>
    public string AddCashText
    {
      get
      {
        return _addCashText;
      }
      set
      {
        _addCashText = value;
        RaisePropertyChanged("AddCashText");
      }
    }

    public ICommand CancelCommand { get; private set; }
    public ICommand AddCashCommand { get; private set; }
    public ICommand AddCreditCommand { get; private set; }
    public ICommand RedeemPromoCodeCommand { get; private set; }
        private iSessionService sessionService;
        private iDeviceService deviceService;
        private iCreditHandlerService creditHandlerService;
        private iLanguageService languageService;
        /// <summary>
        /// Set on each load from the session; the command methods read its Transaction.
        /// </summary>
        private iStoredValueActivity storedValueActivity;
        /// <summary>
        /// Compared with the start of the stored-value card number; a match hides the promo-code
        /// option and can hide add credit.
        /// </summary>
        private static string QUADPREFIX = "585710";

    #endregion

    #region Command Methods

    private void Loaded()
    {

      CancelText = languageService.GetValueToUpper("CANCEL");
      RedeemPromoText = languageService.GetValueToUpper("REDEEM_PROMO_CODE");
      AddCreditText = languageService.GetValueToUpper("ADD_CREDIT");
      AddCashText = languageService.GetValueToUpper("ADD_CASH");
      // The activity may be null here. In that case the balance stays empty and the welcome text
      // shows no amount.
      storedValueActivity = sessionService.GetActivity<iStoredValueActivity>(true);
      string accBalance = string.Empty;
      string accountId = string.Empty;
      if (storedValueActivity != null)
      {
        // The null-conditional leaves the balance empty when the transaction has no stored-value
        // information; otherwise it uses the current culture's currency format.
        accBalance = storedValueActivity.Transaction.StoredValueInfo?.Balance.ToString("c") ?? string.Empty;
        accountId = storedValueActivity.Transaction.StoredValueInfo?.AccountId ?? string.Empty;
      }

      string messageText = "WELCOME!{0}YOUR CURRENT BALANCE IS {1}";
      // If the localized lookup returns null, the built-in template is used. {0} becomes a line
      // break and {1} the balance, so a balance of 25 under en-US gives "WELCOME!" with "YOUR
      // CURRENT BALANCE IS $25.00" on the next line.
      WelcomeMsg = string.Format(languageService.GetValueToUpper("STORED_VALUE_CARD_CURRENT_BALANCE") ?? messageText, Environment.NewLine, accBalance);
      // Add cash is offered only when the bill validator device is not the mock implementation.
      if (deviceService.GetDevice<iBillValidator>() is MockBillValidator)
      {
        AddCashRow = new GridLength(0, GridUnitType.Star);
      }
      else
      {
        AddCashRow = new GridLength(1, GridUnitType.Star);
      }
      iCardReader cardReader = deviceService.GetDevice<iCardReader>();

      // Add credit is hidden only when the credit client is not of the type tested first and
      // either the card reader is a mock, its status is false, or the card number has the prefix.
      // With that client type the option is always shown.
      if ((!(creditHandlerService.Client is CastlesPay) && (
        (cardReader is MockCardReader) || !cardReader.Status() ||
        HasQuadPrefix()))
        )
      {
        AddCreditRow = new GridLength(0, GridUnitType.Star);
      }
      else
      {
        AddCreditRow = new GridLength(1, GridUnitType.Star);
      }

      // Promo codes are offered only when the credit handler has any and the card number lacks the
      // prefix.
      if (!creditHandlerService.HasPromotionCodes() || HasQuadPrefix())
      {
        RedeemPromoCodesRow = new GridLength(0, GridUnitType.Star);
      }
      else
      {
        RedeemPromoCodesRow = new GridLength(1, GridUnitType.Star);
      }
    }

    /// <summary>
    /// True when the current card number starts with QUADPREFIX; false when there is no transaction.
    /// </summary>
    private bool HasQuadPrefix()
    {
      // Also false when no activity was found, since the null-conditional makes the first test
      // fail; the ordinal comparison matches characters exactly, without culture rules.
      return storedValueActivity?.Transaction != null && storedValueActivity.Transaction.GetStoredValueCardNumber().StartsWith(QUADPREFIX, StringComparison.Ordinal);
    }

    private void Unloaded()
    {
      WelcomeMsg = string.Empty;
    }

    public void Cancel(object obj)
    {

      // The activity is completed before the close message is sent. A null UserControlType with
      // the "Cancel" token asks the host for no further control.
      sessionService.Complete(storedValueActivity);
      MessengerInstance.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage<DialogWindowMessage>(new DialogWindowMessage()
      {
        UserControlType = null
      }, "Cancel"));
    }

    public void AddCash(object obj)
    {
      // InfoTransaction must be set before the message, because the add-cash view model reads the
      // balance from it when its view loads.
      StoredValueAddCashViewModel vmStoredValueAddCash = SimpleIoc.Default.GetInstance<StoredValueAddCashViewModel>();
      vmStoredValueAddCash.InfoTransaction = storedValueActivity.Transaction;
      MessengerInstance.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage<DialogWindowMessage>(new DialogWindowMessage()
      {
        UserControlType = typeof(StoredValueAddCashControl),

      }, "StoredValueAddCash"));
    }

    public void AddCredit(object obj)
    {
      // The same hand-over is used for add credit; that view model only passes the transaction on
      // to the card-swipe step.
      StoredValueAddCreditViewModel vmStoredValueAddCredit = SimpleIoc.Default.GetInstance<StoredValueAddCreditViewModel>();
      vmStoredValueAddCredit.InfoTransaction = storedValueActivity.Transaction;
      MessengerInstance.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage<DialogWindowMessage>(new DialogWindowMessage()
      {
        UserControlType = typeof(StoredValueAddCreditControl)
      }, "StoredValueAddCredit"));
    }

    public void RedeemPromoCode(object obj)
    {
      RedeemPromoCodeViewModel vmRedeemPromoCode = SimpleIoc.Default.GetInstance<RedeemPromoCodeViewModel>();
      vmRedeemPromoCode.InfoTransaction = storedValueActivity.Transaction;
      MessengerInstance.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage<DialogWindowMessage>(new DialogWindowMessage()
      {
        UserControlType = typeof(RedeemPromoCodeControl)
      }, "RedeemPromoCode"));
    }
    #endregion
  }
}
