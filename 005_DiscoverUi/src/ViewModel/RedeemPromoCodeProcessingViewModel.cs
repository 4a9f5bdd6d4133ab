using CreditHandler;
using Discover.Ui.Activities;
using Discover.Ui.Enums;
using Discover.Ui.Lib;
using Discover.Ui.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using SessionService;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// view model to redeem a promo code
    /// </summary>
    public class RedeemPromoCodeProcessingViewModel : ViewModelBase
    {
        #region Public members

        /// <summary>
        /// view loaded command
        /// </summary>
        public ICommand ViewLoadedCommand { get; private set; }

        /// <summary>
        /// view unloaded command
        /// </summary>
        public ICommand ViewUnloadedCommand { get; private set; }

        private string _redeemPromoCodeProcessingText;
        /// <summary>
        /// redeem promo code processing text
        /// </summary>
        public string RedeemPromoCodeProcessingText
        {
            get
            {
                return _redeemPromoCodeProcessingText;
            }
            set
            {
                _redeemPromoCodeProcessingText = value;
                // Change is raised on every set, even when the value is unchanged.
                RaisePropertyChanged(nameof(RedeemPromoCodeProcessingText));
            }
        }
        #endregion

        #region Private members

        /// <summary>
        /// session service to get the current session activity
        /// and complete it
        /// </summary>
        private iSessionService sessionService;

        /// <summary>
        /// credit handler service for redeem promo
        /// </summary>
        private iCreditHandlerService creditHandlerService;
        
        /// <summary>
        /// activity that handles redeeming of promo
        /// </summary>
        private iStoredValueRedeemPromoActivity redeemPromoActivity;

        /// <summary>
        /// language service to retrive languages at runtime.
        /// </summary>
        private LanguageService.iLanguageService languageService;

        #endregion

        #region constructor
        /// <summary>
        /// Services come from the container. Activity events and messenger handlers are attached in
        /// ViewLoaded, not here, so each new showing of the view subscribes again.
        /// </summary>
        public RedeemPromoCodeProcessingViewModel(iSessionService sessionService, iCreditHandlerService creditHandlerService, LanguageService.iLanguageService languageService)
        {
            this.sessionService = sessionService;
            this.creditHandlerService = creditHandlerService;
            this.languageService = languageService;
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
            ViewUnloadedCommand = new RelayCommand(ViewUnloaded);

        }
        #endregion
        #region Private methods

        /// <summary>
        /// view loaded method for view
        /// </summary>
        private void ViewLoaded()
        {
            //Arrange Events

            //get the current activity
            redeemPromoActivity = sessionService.GetActivity<iStoredValueRedeemPromoActivity>(true);
            // Every load adds these handlers and ViewUnloaded removes them. An unbalanced load
            // would run each handler twice and send the result dialog twice.
            redeemPromoActivity.RedeemPromoSuccess += RedeemPromoActivity_RedeemPromoSuccess;
            redeemPromoActivity.RedeemPromoFailure += RedeemPromoActivity_RedeemPromoFailure;

            //register for dialogue timeout message
            MessengerInstance.Register<NotificationMessage<DialogTimeoutMessage>>(this, DialogueTimedOut);
            //change text
            RedeemPromoCodeProcessingText = string.Format(languageService.GetValueToUpper("REDEEM_PROMO_CODE_PROCESSING"), creditHandlerService.GetStoredValueName());
        }

        /// <summary>
        /// view unloaded method for view
        /// </summary>
        private void ViewUnloaded()
        {
            // This needs ViewLoaded to have run first, because redeemPromoActivity is only
            // assigned there. Unsubscribing from that same instance is what detaches the handlers.
            MessengerInstance.Unregister<NotificationMessage<DialogTimeoutMessage>>(this, DialogueTimedOut);
            redeemPromoActivity.RedeemPromoSuccess -= RedeemPromoActivity_RedeemPromoSuccess;
            redeemPromoActivity.RedeemPromoFailure -= RedeemPromoActivity_RedeemPromoFailure;
        }

        /// <summary>
        /// fired when the redeeming of promo fails
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RedeemPromoActivity_RedeemPromoFailure(object sender, TransactionDto e)
        {
            //return to UI thread to change the app status and exit the dialog
            App.Current.Dispatcher.Invoke(() =>
            {
                //switch the dialog to a redeem promo failure dialog
                MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage { UserControlType = typeof(View.RedeemPromoCodeFailureControl) }, NotificationMessageActionToken.RedeemPromoCodeFailure.ToString()));
            });
        }

        /// <summary>
        /// fired when the redeeming of promo succeds.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RedeemPromoActivity_RedeemPromoSuccess(object sender, TransactionDto e)
        {
            //return to UI thread to change the app status and exit the dialog
            App.Current.Dispatcher.Invoke(() =>
            {
                // SimpleIoc returns the same cached success view model, so the amount is set
                // before the success dialog is sent and its text is ready when that view loads. A
                // null attribute value counts as "0.00". decimal.Parse uses the current culture,
                // so under en-US "12.50" gives 12.50m.
                SimpleIoc.Default.GetInstance<RedeemPromoCodeSuccessViewModel>().SetRedeemedCredit(decimal.Parse((e.StoredValueInfo.Attributes["Redeemed_Credit"]) ?? "0.00"));
                //switch the dialog to a redeem promo success dialog
                MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage { UserControlType = typeof(View.RedeemPromoCodeSuccessControl) }, NotificationMessageActionToken.RedeemPromoCodeSuccess.ToString()));

            });
        }

        /// <summary>
        /// fired when the dialogue times out.
        /// </summary>
        /// <param name="msg"></param>
        private void DialogueTimedOut(NotificationMessage<DialogTimeoutMessage> msg)
        {
            //return to UI thread to change the app status and exit the dialog
            App.Current.Dispatcher.Invoke(() =>
            {
                //switch the dialog to a redeem promo failure dialog
                MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage { UserControlType = typeof(View.RedeemPromoCodeFailureControl) }, NotificationMessageActionToken.RedeemPromoCodeFailure.ToString()));
            });
        }

       
        #endregion

    }
}
