/*
 * Drives the dialog shown after a failed age-restriction PIN entry. While its view is loaded it
 * listens on the Messenger for dialog timeout notifications, and when one arrives it asks for the
 * age-restriction dialog to be closed. The failed-entry text is looked up once, when the object is
 * built.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Discover.Ui.Model;
using Discover.Ui.View;
using GalaSoft.MvvmLight.Ioc;
using LanguageService;
using ShoppingCartService;
using System.Windows;
using System.Security.Cryptography;

namespace Discover.Ui.ViewModel
{
    public class AgeRestrictionsPinFailedViewModel : ViewModelBase
    {
        #region Commands
        public ICommand ViewLoadedCommand { get; private set; }
        public ICommand ViewUnloadedCommand { get; private set; }
        #endregion

        #region Properties
        public String FailedEntry
        {
            get => this.failedEntry;
            set
            {
                failedEntry = value;
                RaisePropertyChanged("FailedEntry");
            }
        }
       
        #endregion

        #region Variables
        public String failedEntry;
        #endregion

        private iLanguageService languageService;
        /// <summary>
        /// FailedEntry is filled from the language service here, so it keeps the language that was
        /// active when this instance was created.
        /// </summary>
        public AgeRestrictionsPinFailedViewModel(iLanguageService languageService)
        {
            this.languageService = languageService;
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
            ViewUnloadedCommand = new RelayCommand(ViewUnloaded);
            FailedEntry = this.languageService.GetValue("FAILED_ENTRY");
        }

        private void ViewUnloaded()
        {
            // Unregistering on unload stops a hidden dialog from reacting to later timeouts and
            // stops the Messenger from keeping a reference to it.
            Messenger.Default.Unregister<NotificationMessage<DialogTimeoutMessage>>(this, DialogTimedOut);
        }

        private void ViewLoaded()
        {
            // Every load registers again, so loading and unloading in turns keeps a single
            // subscription.
            Messenger.Default.Register<NotificationMessage<DialogTimeoutMessage>>(this, DialogTimedOut);
        }

        /// <summary>
        /// This reacts to every NotificationMessage&lt;DialogTimeoutMessage&gt;, whatever its Name,
        /// for as long as it is registered.
        /// </summary>
        public void DialogTimedOut(NotificationMessage<DialogTimeoutMessage> msg)
        {
            // The close request is passed through the WPF dispatcher, so it runs on the UI thread
            // even when the timeout notification was sent from another thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Messenger.Default.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage(), 
                "CloseAgeRestrictionDialogue"));
            }));
        }
    }
}
