/*
 * Backs the screen shown after a transaction is cancelled, which shows a snapshot image with
 * localized cancellation texts and closes itself through the messenger. The caller passes in the
 * image through SetImageBrush. It must set CancelledSale and SnapshotGuid before the view loads,
 * because ViewLoaded reports both in a site-session message. On load an audio alert may play, the
 * four texts are filled in upper case and the message is created. On unload the image, sale and
 * identifier are cleared so the next showing starts empty.
 */
using DeviceService.Devices;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NLog;
using Discover.Ui.Model;
using SessionService;
using ConfigurationService;
using LanguageService;
using DatabaseService;

namespace Discover.Ui.ViewModel
{
    public class ShowSnapshotViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        #region Constructor

        public ShowSnapshotViewModel(SessionService.iSessionService sessionService,
          LanguageService.iLanguageService languageService,
          ConfigurationService.iConfigurationService configurationService)
        {
            this.configurationService = configurationService;
            this.languageService = languageService;
            this.sessionService = sessionService;



            // The view binds its loaded and unloaded events to these commands, so nothing here
            // runs until the view raises them.
            OkCommand = new RelayCommand(OK);
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
            ViewUnloadedCommand = new RelayCommand(ViewUnloaded);

        }

        #endregion
        #region View Commands

        /// <summary>
        /// Called when our view is loaded
        /// </summary>
        private void ViewLoaded()
        {
            try
            {
                // The audio step has its own try block, so a failing setting lookup or playback is
                // only logged and the texts below are still filled in.
                if (configurationService.GetValue(SettingNames.CREDITHANDLER_CANCELATIONAUDIOALERT,true))
                {
                    // MediaPlayer belongs to the application object, so Open and Play run through
                    // the application dispatcher, and Invoke waits until playback has been
                    // started.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ((App)Application.Current).MediaPlayer.Open(new Uri("Sounds/TransactionCanceled.wav", UriKind.Relative));
                        ((App)Application.Current).MediaPlayer.Play();
                    });
                   
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An exception occurred while playing cancelation audio alert");
            }

            // Texts are looked up again on every load, so a change of language between showings is
            // picked up.
            TransCanceledText = languageService.GetValueToUpper("TRANSACTION_CANCELLED");
            TransCanceledMsg = languageService.GetValueToUpper("TRANSACTION_CANCELLED_MESSAGE");
            ThankYouText = languageService.GetValueToUpper("THANK_YOU");
            OKText = languageService.GetValueToUpper("OK");

            //snapshot shown 
            MessageExtension.CreateNew(MessageTypes.SITESESSION_INFO, string.Empty, "ShoppingCartCancelled", null, CancelledSale, SnapshotGuid);
        }

        private void ViewUnloaded()
        {
            // Clearing the sale and identifier means a later showing that does not set them
            // reports null and empty values rather than those of the previous cancellation.
            SnapShotImage = null;
            CancelledSale = null;
            SnapshotGuid = string.Empty;
        }

        #endregion

        #region Command Methods

        /// <summary>
        /// Wraps the snapshot bitmap in a brush; assigning SnapShotImage raises the change
        /// notification that refreshes the bound view.
        /// </summary>
        public void SetImageBrush(BitmapImage bmp)
        {
            var brush = new ImageBrush();
            brush.ImageSource = bmp;
            SnapShotImage = brush;
        }

        private void OK()
        {
            // The "CloseSnapshot" token lets the dialog host close this screen; the attached
            // DialogWindowMessage sets no control type.
            MessengerInstance.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage<DialogWindowMessage>(new DialogWindowMessage(), "CloseSnapshot"));
        }
        #endregion
        #region Properties

        private ImageBrush _snapShotImage;
        public ICommand OkCommand { get; set; }
        public ImageBrush SnapShotImage { get { return _snapShotImage; } set { _snapShotImage = value; RaisePropertyChanged("SnapShotImage"); } }
        

        private String _transCanceledText;
        private String _transCanceledMsg;
        private String _thankYouText;
        private String _okText;

        public String TransCanceledText { get { return _transCanceledText; } set { _transCanceledText = value; RaisePropertyChanged("TransCanceledText"); } }
        public String TransCanceledMsg { get { return _transCanceledMsg; } set { _transCanceledMsg = value; RaisePropertyChanged("TransCanceledMsg"); } }
        public String ThankYouText { get { return _thankYouText; } set { _thankYouText = value; RaisePropertyChanged("ThankYouText"); } }
        public String OKText { get { return _okText; } set { _okText = value; RaisePropertyChanged("OKText"); } }
        public string SnapshotGuid { get; set; }
        public Sale CancelledSale { get; set; }

        private iSessionService sessionService;
        private iLanguageService languageService;
        private iConfigurationService configurationService;

        #endregion

        #region View Commands

        public ICommand ViewLoadedCommand { get; private set; }

        public ICommand ViewUnloadedCommand { get; private set; }

        #endregion

    }
}
