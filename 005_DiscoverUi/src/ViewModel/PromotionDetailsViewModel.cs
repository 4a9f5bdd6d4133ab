/*
 * Shows the title, description, end date and image of one Advertisement in the promotion dialog.
 * DisplayPromo fills every field on each call, including the close caption, since this view model
 * has no load command. A null promotion or missing parts leave the matching fields empty. The
 * image is decoded from the promotion's stored bytes, and Close sends the "ClosePromo" token.
 */
using DatabaseService;
using Discover.Ui.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using System.IO;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// Details of a home-screen promotion; ShoppingCartViewModel calls DisplayPromo before it
    /// opens PromotionDetailsControl.
    /// </summary>
    public class PromotionDetailsViewModel : ViewModelBase
    {
        private iLanguageService languageService;
        private string title;
        private string description;
        private string validText;
        private BitmapImage promoImage;
        private string closeText;

        public ICommand CloseCommand { get; private set; }

        public string Title
        {
            get { return title; }
            set { title = value; RaisePropertyChanged(nameof(Title)); }
        }

        public string Description
        {
            get { return description; }
            set { description = value; RaisePropertyChanged(nameof(Description)); }
        }

        public string ValidText
        {
            get { return validText; }
            set { validText = value; RaisePropertyChanged(nameof(ValidText)); }
        }

        public BitmapImage PromoImage
        {
            get { return promoImage; }
            set { promoImage = value; RaisePropertyChanged(nameof(PromoImage)); }
        }

        public string CloseText
        {
            get { return closeText; }
            set { closeText = value; RaisePropertyChanged(nameof(CloseText)); }
        }

        public PromotionDetailsViewModel(iLanguageService languageService)
        {
            this.languageService = languageService;
            CloseCommand = new RelayCommand(Close);
        }

        /// <summary>
        /// A null promotion (dropped by a reload) shows an empty dialog.
        /// </summary>
        public void DisplayPromo(Advertisement promo)
        {
            // Set here on every call because nothing else fills the caption.
            CloseText = languageService.GetValueToUpper("CLOSE_TEXT");
            Title = promo?.Title;
            Description = promo?.Description;
            // With no promotion or no end date the text is empty. Otherwise the short date fills
            // the {0} of the localized text, and the "{0}" fallback shows the date alone.
            ValidText = promo?.EndDate == null ? string.Empty : string.Format(languageService.GetValueToUpper("PROMOTION_VALID_UNTIL") ?? "{0}", promo.EndDate.Value.ToShortDateString());
            // Cleared first, so a promotion without image data does not keep the previous
            // promotion's picture.
            PromoImage = null;
            if (promo?.DataFile?.Data != null)
            {
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes all of the data during EndInit, so the bitmap does not depend on
                // the stream after that.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(promo.DataFile.Data);
                image.EndInit();
                PromoImage = image;
            }
        }

        private void Close()
        {
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage(), "ClosePromo"));
        }
    }
}
