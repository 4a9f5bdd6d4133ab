/*
 * A view model for a message dialog. On load, if the theme is DarkRose and the message contains
 * the localized email- or SMS-sent text, it builds a Yes button and a "No / Exit" button in two
 * stack panels and shows that row; otherwise the row stays hidden. Yes asks for an SMS or email
 * receipt control, and Exit sends a close message. Every load registers for timeout notifications,
 * and unload or the first timeout unregisters. On timeout it sends "ReturnToAdminMenu" carrying
 * ReturnType and DialogTimeout, so callers should set both before the dialog can time out.
 */
using ConfigurationService;
using Discover.Ui.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

#pragma warning disable CS1591

namespace Discover.Ui.ViewModel
{
    public class DialogMessageViewModel : ViewModelBase
    {
        /// <summary>
        /// Control type sent back as UserControlType in the timeout message.
        /// </summary>
        public Type ReturnType { get; set; }
        public string DialogMessage
        {
            get
            {
                return dialogMessage;
            }
            set
            {
                dialogMessage = value;
                RaisePropertyChanged("DialogMessage");
            }
        }
        /// <summary>
        /// Passed through unchanged in the timeout message.
        /// </summary>
        public DialogTimeoutMessage DialogTimeout { get; set; }
        public ICommand ViewLoadedCommand { get; private set; }
        public ICommand ViewUnloadedCommand { get; private set; }
        /// <summary>
        /// Visibility of the extra button row; the constructor sets it Hidden, and it becomes
        /// Visible only for DarkRose success messages.
        /// </summary>
        private Visibility fenraRexStackVisibility;
        public Visibility FenraRexStackVisibility
        {
            get
            {
                return fenraRexStackVisibility;
            }
            set
            {
                fenraRexStackVisibility = value;
                RaisePropertyChanged("FenraRexStackVisibility");
            }
        }
        private string dialogMessage;
        /// <summary>
        /// SendingEmail holds the panel with the Yes button, and NoSendingEmail holds the panel
        /// with the exit button; both are rebuilt on each qualifying load.
        /// </summary>
        private StackPanel sendingEmail;
        public StackPanel SendingEmail
        {
            get
            {
                return sendingEmail;
            }
            set
            {
                sendingEmail = value;
                RaisePropertyChanged("SendingEmail");
            }
        }

        private StackPanel noSendingEmail;
        public StackPanel NoSendingEmail
        {
            get
            {
                return noSendingEmail;
            }
            set
            {
                noSendingEmail = value;
                RaisePropertyChanged("NoSendingEmail");
            }
        }
        private ConfigurationService.iConfigurationService configurationService;
        private iLanguageService languageService;

        public DialogMessageViewModel(iConfigurationService configurationService, iLanguageService languageService)
        {
            this.configurationService = configurationService;
            this.languageService = languageService;
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
            ViewUnloadedCommand = new RelayCommand(ViewUnloaded);
            FenraRexStackVisibility = Visibility.Hidden;
        }
        private void ViewLoaded()
        {
            // Falls back to Light when the "Theme" key is absent.
            var theme = configurationService.GetValue<themeTypes>("Theme", themeTypes.Light);
            if (theme == themeTypes.DarkRose)
            {
                // The message must be set before load, because Contains is called on it. A missing
                // translation becomes the empty string, and Contains("") matches any message.
                if (dialogMessage.Contains(languageService.GetValue("EMAIL_SENT_SUCCESSFULLY") ?? "") || dialogMessage.Contains(languageService.GetValue("SMS_SENT_SUCCESSFULLY") ?? ""))
                {
                    FenraRexStackVisibility = Visibility.Visible;
                    StackPanel confirm = new StackPanel();
                    StackPanel dont = new StackPanel();
                    // The `as` cast leaves the style null if the resource is not a Style.
                    Style cancelCss = Application.Current.FindResource("DialogueButtonExit") as Style;
                    Style confirmCss = Application.Current.FindResource("DialogueButtonContinue") as Style;
                    Button exitButton = new Button() { Content = "No / Exit", Style = cancelCss, FontSize = 25, Height = 50, Width = 250 };
                    Button yesButton = new Button() { Content = "Yes", Style = confirmCss, FontSize = 25, Height = 50, Width = 250 };

                    confirm.Children.Add(yesButton);
                    dont.Children.Add(exitButton);
                    // Assigning through the properties raises PropertyChanged, so the view picks
                    // up the new panels.
                    SendingEmail = confirm;
                    NoSendingEmail = dont;
                    // "Text" is checked first, so a message containing both words opens the SMS
                    // receipt, and a message containing neither sends nothing.
                    yesButton.Click += (s, args) =>
                    {
                        if (dialogMessage.Contains("Text"))
                        {
                            MessengerInstance.Send<NotificationMessage<DialogWindowMessage>>(new NotificationMessage<DialogWindowMessage>
                            (
                                    new DialogWindowMessage()
                                    {
                                        UserControlType = typeof(View.ReceiptSMSControl)
                                    },
                                    "SMSReceipt"
                                ));
                            return;
                        }
                        else if (dialogMessage.Contains("Email"))
                        {
                            MessengerInstance.Send<NotificationMessage<DialogWindowMessage>>(new NotificationMessage<DialogWindowMessage>
                                                            (
                                                                    new DialogWindowMessage()
                                                                    {
                                                                        UserControlType = typeof(View.ReceiptEmailControl),

                                                                    },
                                                                    "EmailReceipt"
                                                                ));
                        }
                    };
                    // Exit sends an empty DialogWindowMessage tagged
                    // "CloseCheckoutSuccessDialogue".
                    exitButton.Click += (s, args) =>
                    {
                        MessengerInstance.Send<NotificationMessage<DialogWindowMessage>>(new NotificationMessage<DialogWindowMessage>
                        (
                            new DialogWindowMessage(),
                        "CloseCheckoutSuccessDialogue"
                        ));
                    };

                    // This return skips the registration below, so each load registers exactly
                    // once.
                    MessengerInstance.Register<NotificationMessage<DialogTimeoutMessage>>(this, DialogueTimedOut);
                    return;
                }
            }

            // Used for other themes and for messages that are not send confirmations.
            FenraRexStackVisibility = Visibility.Hidden;
            MessengerInstance.Register<NotificationMessage<DialogTimeoutMessage>>(this, DialogueTimedOut);
        }
        private void ViewUnloaded()
        {
            // Pairs with the registration in ViewLoaded.
            MessengerInstance.Unregister<NotificationMessage<DialogTimeoutMessage>>(this, DialogueTimedOut);
        }
        private void DialogueTimedOut(NotificationMessage<DialogTimeoutMessage> msg)
        {
            // Runs on the UI thread through the dispatcher, and the caller blocks until the action
            // finishes.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Unregistering first stops a later timeout from sending a second navigation
                // message.
                MessengerInstance.Unregister<NotificationMessage<DialogTimeoutMessage>>(this, DialogueTimedOut);
                MessengerInstance.Send<NotificationMessage<DialogWindowMessage>>(new NotificationMessage<DialogWindowMessage>
                (
                    new DialogWindowMessage()
                    {
                        UserControlType = ReturnType,
                        DialogTimeout = DialogTimeout
                    },
                    "ReturnToAdminMenu"
                ));
            }));
            // Writes the backing field directly, so no PropertyChanged is raised for
            // DialogMessage.
            dialogMessage = msg.Notification;
        }
    }
}
