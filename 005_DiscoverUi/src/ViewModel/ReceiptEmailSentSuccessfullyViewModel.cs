/*
 * Backs the confirmation screen shown after an email receipt is sent, and returns to a screen
 * chosen by the opener when the dialog times out. It listens for timeouts only between the view's
 * load and unload. ReturnType is cleared on unload, so the opener has to set it each time before
 * the timeout arrives.
 */
using Discover.Ui.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using System;
using System.Windows;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
    public class ReceiptEmailSentSuccessfullyViewModel : ViewModelBase
    {
        public ICommand ViewLoadedCommand { get; private set; }
        public ICommand ViewUnloadedCommand { get; private set; }
        /// <summary>
        /// Control type shown after the timeout; null unless the opener sets it.
        /// </summary>
        public Type ReturnType
        {
            get
            {
                return returnType;
            }
            set
            {
                returnType = value;
                RaisePropertyChanged("ReturnType");
            }
        }
        public string EmailSentText
        {
            get { return _emailSentText; }
            set
            {
                _emailSentText = value;
                RaisePropertyChanged(nameof(EmailSentText));
            }
        }

        public ReceiptEmailSentSuccessfullyViewModel(iLanguageService lngSvc)
        {
            languageService = lngSvc;

            ViewLoadedCommand = new RelayCommand(ViewLoaded);
            ViewUnloadedCommand = new RelayCommand(ViewUnloaded);
        }

        /// <summary>
        /// Stops listening so a hidden screen does not react to later timeouts, and clears
        /// ReturnType so an old destination is not reused.
        /// </summary>
        private void ViewUnloaded()
        {
            MessengerInstance.Unregister<NotificationMessage<DialogTimeoutMessage>>(this, DialogueTimedOut);
            ReturnType = null;
        }
        private void ViewLoaded()
        {
            EmailSentText = languageService.GetValue("EMAIL_SENT_SUCCESSFULLY");
            // The false argument limits delivery to this exact message type, not derived ones.
            MessengerInstance.Register<NotificationMessage<DialogTimeoutMessage>>(this, DialogueTimedOut, false);
        }

        /// <summary>
        /// Does its work on the UI dispatcher. Unregistering first means a repeated timeout cannot
        /// send the return message twice.
        /// </summary>
        public void DialogueTimedOut(NotificationMessage<DialogTimeoutMessage> msg)
        {
            Application.Current.Dispatcher.Invoke(
            () =>
            {
                MessengerInstance.Unregister<NotificationMessage<DialogTimeoutMessage>>(this, DialogueTimedOut);
                MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage
                {
                    UserControlType = ReturnType
                }
                        , "ReturnToAdminMenu"));
            });
        }
        private Type returnType;
        private string _emailSentText;
        private iLanguageService languageService;
    }
}
