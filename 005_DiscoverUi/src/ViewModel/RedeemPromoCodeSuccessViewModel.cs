using CreditHandler;
using Discover.Ui.Activities;
using Discover.Ui.Lib;
using Discover.Ui.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using SessionService;
using System.Windows;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// view model to inform the customer that they have
    /// successfully redeemed a promo code and to click ok
    /// to return to the main screen
    /// </summary>
    public class RedeemPromoCodeSuccessViewModel : ViewModelBase
    {
        #region Public members

        /// <summary>
        /// ok command
        /// </summary>
        public ICommand OkCommand { get; private set; }

        /// <summary>
        /// view loaded command
        /// </summary>
        public ICommand ViewLoadedCommand { get; private set; }

        private string redeemPromoCodeSuccessText;
        /// <summary>
        /// redeem promo code success text
        /// </summary>
        public string RedeemPromoCodeSuccessText
        {
            get
            {
                return (redeemPromoCodeSuccessText);
            }
            set
            {
                redeemPromoCodeSuccessText = value;
                RaisePropertyChanged(nameof(RedeemPromoCodeSuccessText));
            }
        }

        private string _okText;
        /// <summary>
        /// ok button text
        /// </summary>
        public string OKText
        {
            get
            {
                return _okText;
            }
            set
            {
                _okText = value;
                RaisePropertyChanged(nameof(OKText));
            }
        }
        #endregion

        #region Private members

        /// <summary>
        /// the amount of credit that has been redeemed
        /// </summary>
        private decimal redeemedCredit;

        /// <summary>
        /// session service to get the current session activity
        /// and complete it
        /// </summary>
        private iSessionService sessionService;

        /// <summary>
        /// activity that handles the current sessttion transaction
        /// </summary>
        private iStoredValueActivity storedValueActivity;

        /// <summary>
        /// language service to retrive languages at runtime.
        /// </summary>
        private LanguageService.iLanguageService languageService;
        #endregion

        #region constructor
        /// <summary>
        /// redeemedCredit stays 0 until SetRedeemedCredit is called. The processing view model
        /// calls it before this view is shown.
        /// </summary>
        public RedeemPromoCodeSuccessViewModel(iSessionService sessionService, LanguageService.iLanguageService languageService)
        {
            this.sessionService = sessionService;
            this.languageService = languageService;
            OkCommand = new RelayCommand(Ok);
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
        }

        #endregion
        #region Private methods

        /// <summary>
        /// view loaded method for view
        /// </summary>
        private void ViewLoaded()
        {
            // Read on each load, so every showing uses the language current at that moment.
            OKText = languageService.GetValueToUpper("OK");
            //get the current activity
            storedValueActivity = sessionService.GetActivity<iStoredValueActivity>(true);
            //assign the text for the successful loading of credit
            RedeemPromoCodeSuccessText = string.Format(languageService.GetValueToUpper("REDEEM_PROMO_CODE_SUCCESS"), redeemedCredit.ToString("c"));
        }

        /// <summary>
        /// sets redeemed credit and text
        /// </summary>
        /// <param name="redeemedCredit"></param>
        public void SetRedeemedCredit(decimal redeemedCredit)
        {
            // Kept so ViewLoaded can rebuild the success text from it.
            this.redeemedCredit = redeemedCredit;
            // The text is built here and again in ViewLoaded from the same field, so it is the
            // same whichever runs last. "c" formats with the current culture, so 5m shows as
            // "$5.00" under en-US.
            RedeemPromoCodeSuccessText = string.Format(languageService.GetValueToUpper("REDEEM_PROMO_CODE_SUCCESS"), this.redeemedCredit.ToString("c"));
       
        }

        /// <summary>
        /// fired when the ok button is pressed
        /// </summary>
        private void Ok()
        {
            // This needs ViewLoaded to have run, because storedValueActivity is only assigned
            // there.
            storedValueActivity.GetInfo(true);
        }
        #endregion

    }
}
