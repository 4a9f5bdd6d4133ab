/*
 * Backs the screen shown when an email address fails validation, and decides where to go when that
 * screen times out. It listens for dialog timeouts only while its view is loaded. On timeout, a
 * non-null DeviceTests list sends a plain Return message. Otherwise the stored Transaction is
 * handed back to the shared email view model and the email entry control is reopened so the
 * address can be entered again. The opener sets Transaction or DeviceTests beforehand to choose
 * the path.
 */
using CreditHandler;
using Discover.Ui.Extensions;
using Discover.Ui.Helpers;
using Discover.Ui.Model;
using Discover.Ui.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using System;
using System.Net.Mail;
using System.Windows;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
    public class ReceiptEmailValidationFailedViewModel : ViewModelBase
    {
        public ICommand ViewLoadedCommand { get; private set; }
        public ICommand ViewUnloadedCommand { get; private set; }
        public Type ReturnType { get; set; }
        /// <summary>
        /// Kept only so it can be passed back to the email form on timeout.
        /// </summary>
        public TransactionDto Transaction
        {
            get
            {
                return transaction;
            }
            set
            {
                transaction = value;
                RaisePropertyChanged("Transaction");
            }
        }
        /// <summary>
        /// Acts as a switch for the timeout: when set, the screen returns through Return instead of
        /// reopening the email form.
        /// </summary>
        public System.Collections.Generic.List<DeviceTest> DeviceTests
        {
            get { return _deviceTests; }
            set
            {
                _deviceTests = value;
                RaisePropertyChanged(nameof(DeviceTests));
            }
        }
        public string Email
        {
            get { return email; }
            set
            {
                email = value;
                RaisePropertyChanged("Email");
            }
        }
        public string EmailInvalidText
        {
            get { return emailInvalidText; }
            set
            {
                emailInvalidText = value;
                RaisePropertyChanged(nameof(EmailInvalidText));
            }
        }

        public string EmailValidationText
        {
            get { return _emailValidationText; }
            set
            {
                _emailValidationText = value;
                RaisePropertyChanged(nameof(EmailValidationText));
            }
        }

        public ReceiptEmailValidationFailedViewModel(iLanguageService languageService)
        {
            this.languageService = languageService;
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
            ViewUnloadedCommand = new RelayCommand(ViewUnloaded);
        }

        /// <summary>
        /// The false argument limits delivery to this exact message type. Both texts use uppercase
        /// lookups with no fallback literal.
        /// </summary>
        private void ViewLoaded()
        {
            MessengerInstance.Register<NotificationMessage<DialogTimeoutMessage>>(this, DialogueTimedOut, false);
            EmailValidationText = languageService.GetValueToUpper("EMAIL_VALIDATION_FAILED");
            EmailInvalidText = languageService.GetValueToUpper("EMAIL_INVALID");
        }

        /// <summary>
        /// Stops timeout handling once the screen is hidden, and clears the entered address so the
        /// next showing starts empty.
        /// </summary>
        private void ViewUnloaded()
        {
            MessengerInstance.Unregister<NotificationMessage<DialogTimeoutMessage>>(this, DialogueTimedOut);
            Email = string.Empty;
        }

        /// <summary>
        /// Runs on the UI dispatcher. Unregistering first means a second timeout cannot start a
        /// second navigation.
        /// </summary>
        private void DialogueTimedOut(NotificationMessage<DialogTimeoutMessage> msg)
        {
            Application.Current.Dispatcher.Invoke(
            () =>
            {
                MessengerInstance.Unregister<NotificationMessage<DialogTimeoutMessage>>(this, DialogueTimedOut);
                // Example: when opened with a device test list, the timeout sends Return with no
                // control type. When opened from the email flow with DeviceTests null, it reopens
                // ReceiptEmailControl with the same transaction.
                if ((this.DeviceTests != null))
                {
                    MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage
                    {
                        UserControlType = null
                    }, "Return"));
                }
                else
                {
                    // The transaction is assigned before the control is requested, so the email
                    // form has it when it opens.
                    SimpleIoc.Default.GetInstance<ReceiptEmailViewModel>()
                 .Transaction = Transaction;

                    MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage
                    {
                        UserControlType = typeof(ReceiptEmailControl)
                    }, "ReceiptEmailControl"));
                }
            });
        }

        
        private TransactionDto transaction;
        private System.Collections.Generic.List<DeviceTest> _deviceTests;


        private string email;
        private string emailInvalidText;
        private string _emailValidationText;
        private iLanguageService languageService;
    }
}
