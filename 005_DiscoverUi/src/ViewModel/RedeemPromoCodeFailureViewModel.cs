/*
 * Presents localized failure text with two buttons. Each button is routed to another dialog by
 * sending a DialogWindowMessage through the messenger. The class holds no code or account state of
 * its own, and it registers for no messages, so there is nothing to release when the view unloads.
 * Labels are fetched on each view load, so every showing reflects the language service's current
 * values.
 */
using Discover.Ui.Lib;
using Discover.Ui.Model;
using Discover.Ui.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// Shown when the stored-value host refuses a promo code (or does not answer): Try again
    /// returns to the code entry, Cancel to the account.
    /// </summary>
    public class RedeemPromoCodeFailureViewModel : ViewModelBase
    {
        private iLanguageService languageService;
        private string failureText;
        private string tryAgainText;
        private string cancelText;

        public ICommand TryAgainCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public ICommand ViewLoadedCommand { get; private set; }

        public string FailureText
        {
            get { return failureText; }
            set { failureText = value; RaisePropertyChanged(nameof(FailureText)); }
        }

        public string TryAgainText
        {
            get { return tryAgainText; }
            set { tryAgainText = value; RaisePropertyChanged(nameof(TryAgainText)); }
        }

        public string CancelText
        {
            get { return cancelText; }
            set { cancelText = value; RaisePropertyChanged(nameof(CancelText)); }
        }

        public RedeemPromoCodeFailureViewModel(iLanguageService languageService)
        {
            this.languageService = languageService;
            TryAgainCommand = new RelayCommand(TryAgain);
            CancelCommand = new RelayCommand(Cancel);
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
        }

        private void ViewLoaded()
        {
            // The three texts come from separate lookups, and each value is used exactly as
            // returned, null included.
            FailureText = languageService.GetValueToUpper("REDEEM_PROMO_CODE_FAILURE");
            TryAgainText = languageService.GetValueToUpper("TRY_AGAIN");
            CancelText = languageService.GetValueToUpper("CANCEL");
        }

        private void TryAgain()
        {
            // Uses the RedeemPromoCode token and sets no DialogTimeout, unlike Cancel.
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage { UserControlType = typeof(RedeemPromoCodeControl) }, "RedeemPromoCode"));
        }

        private void Cancel()
        {
            // The token is the enum member's name, taken from ToString. The DialogTimeoutMessage
            // sets a Timeout of 10000 but no Name.
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage { UserControlType = typeof(StoredValueManageAccountControl), DialogTimeout = new DialogTimeoutMessage { Timeout = 10000 } }, NotificationMessageActionToken.StoredValueManage.ToString()));
        }
    }
}
