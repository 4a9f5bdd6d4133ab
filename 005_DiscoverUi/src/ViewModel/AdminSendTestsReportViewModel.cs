/*
 * Backs an admin screen that lists the kiosk's device test results and emails them as a plain-text
 * report. ViewLoaded fills the header strings from configuration, device helpers and the language
 * service. SendReport then checks the typed address, builds the report from DeviceTests and those
 * header strings, and passes it to DatabaseService.MessageExtension.CreateNew as an EMAIL message.
 * Outcomes reach the UI as DialogWindowMessage notifications on the MVVM Light messenger.
 * CreateReport lays out the same data as a WPF Grid in TestReport. DeviceTests is only read here,
 * never filled.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Discover.Ui.Model;
using System.ComponentModel.DataAnnotations;
using Discover.Ui.View;
using LanguageService;
using System.Windows.Threading;
using Discover.Ui.Helpers;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// Every property setter raises PropertyChanged with a literal name, so renaming a property
    /// means changing its string as well.
    /// </summary>
    public class AdminSendTestsReportViewModel : ViewModelBase
    {

        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private ConfigurationService.iConfigurationService kioskConfig;

        private List<DeviceTest> _deviceTests;
        private string _kioskName;
        private string _macAddress;
        private string _tvid;
        /// <summary>
        /// Holds the address the user types; it is cleared after a successful send and on cancel,
        /// but kept after a failed one.
        /// </summary>
        private string emailAddress;
        private string _emailAddressText;
        private string _sendReportText;
        private string _cancelText;
        private Grid _testReport;
        private LanguageService.iLanguageService languageService;
        private ConfigurationService.iConfigurationService configurationService;
        private MiddlewareService.iMiddlewareService middlewareService;
        private DeviceService.iDeviceService deviceService;
        /// <summary>
        /// Kiosk name read in ViewLoaded and reused in the email subject, so it is null if
        /// SendReport runs before the view has loaded.
        /// </summary>
        private string name;

        public ICommand SendReportCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public ICommand ViewLoadedCommand { get; private set; }

        /// <summary>
        /// Used directly as a validator. A null value passes it, which is why SendReport also
        /// rejects null or empty addresses.
        /// </summary>
        public EmailAddressAttribute EmailValidator { get; set; }

        /// <summary>
        /// Both report builders do nothing with the tests when this is null.
        /// </summary>
        public List<DeviceTest> DeviceTests
        {
            get
            {
                return _deviceTests;
            }

            set
            {
                _deviceTests = value;
                RaisePropertyChanged("DeviceTests");
            }
        }

        public string KioskName
        {
            get
            {
                return _kioskName;
            }

            set
            {
                _kioskName = value;
                RaisePropertyChanged("KioskName");
            }
        }

        public string MacAddress
        {
            get
            {
                return _macAddress;
            }

            set
            {
                _macAddress = value;
                RaisePropertyChanged("MacAddress");
            }
        }

        public string TVID
        {
            get
            {
                return _tvid;
            }

            set
            {
                _tvid = value;
                RaisePropertyChanged("TVID");
            }
        }

        /// <summary>
        /// CreateReport replaces this with a new Grid rather than editing the old one, so the
        /// setter's notification lets bindings pick up the new instance.
        /// </summary>
        public Grid TestReport
        {
            get
            {
                return _testReport;
            }

            set
            {
                _testReport = value;
                RaisePropertyChanged("TestReport");
            }
        }

        public string EmailAddress
        {
            get
            {
                return emailAddress;
            }

            set
            {
                emailAddress = value;
                RaisePropertyChanged("EmailAddress");
            }
        }

        public string EmailAddressText
        {
            get
            {
                return _emailAddressText;
            }

            set
            {
                _emailAddressText = value;
                RaisePropertyChanged("EmailAddressText");
            }
        }

        public string SendReportText
        {
            get
            {
                return _sendReportText;
            }

            set
            {
                _sendReportText = value;
                RaisePropertyChanged("SendReportText");
            }
        }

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
        /// Only stores services and creates commands. Configuration and device lookups wait for
        /// ViewLoadedCommand, so the header properties stay null until the view fires it.
        /// </summary>
        public AdminSendTestsReportViewModel(MiddlewareService.iMiddlewareService middlewareService, DeviceService.iDeviceService deviceService, LanguageService.iLanguageService languageService, ConfigurationService.iConfigurationService configurationService)
        {
            this.middlewareService = middlewareService;
            this.deviceService = deviceService;
            this.languageService = languageService;
            this.configurationService = configurationService;

            //Create new instance of SendReportCommand
            SendReportCommand = new RelayCommand(SendReport);

            //Create new instance of CancelCommand
            CancelCommand = new RelayCommand(Cancel);

            //Create new validator
            EmailValidator = new EmailAddressAttribute();

            ViewLoadedCommand = new RelayCommand(ViewLoaded);
        }

        private void ViewLoaded()
        {
            // Also kept in the name field for the email subject built in SendReport.
            name = configurationService.GetValue(ConfigurationService.SettingNames.NAME);
            KioskName = "DEVICE TESTS FOR: " + name;

            long teamViewerId = DeviceService.DeviceHelper.GetTeamViewerId();

            // A zero id is shown as "Not Installed", because the "#" format would turn zero into
            // an empty string. For example, 123456789 becomes "TEAMVIEWER ID: 123456789".
            TVID = "TEAMVIEWER ID: " + (teamViewerId == 0 ? "Not Installed" : teamViewerId.ToString("#"));
            MacAddress = "MAC ADDRESS: " + DeviceService.DeviceHelper.GetMacAddress();

            // Button and prompt labels come from language keys, so their wording changes with the
            // language service's current values.
            EmailAddressText = languageService.GetValue("ENTER_EMAIL");
            SendReportText = languageService.GetValue("SEND_REPORT");
            CancelText = languageService.GetValue("CANCEL");
        }

        /// <summary>
        /// For each device it writes a name row, then a TEST/RESULT/REQUIRED header row and one row
        /// per test if the device has tests, then a 10-unit spacer row. The row counter advances
        /// only on the last cell of each row, so a row's cells share one index.
        /// </summary>
        private void CreateReport()
        {
            if (DeviceTests != null)
            {
                int row = 0;
                var FontSize = 14d;

                var blackBrush = Application.Current.FindResource("Black") as SolidColorBrush;

                // One shared style makes every cell wrap and use the 14-point size.
                var textStyle = new Style { TargetType = typeof(TextBlock) };
                textStyle.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));
                textStyle.Setters.Add(new Setter(TextBlock.FontSizeProperty, FontSize));

                TestReport = new Grid();

                // Three equal star columns hold the test description, the result and the required
                // flag.
                TestReport.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                TestReport.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                TestReport.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                foreach (DeviceTest deviceTest in DeviceTests)
                {
                    TestReport.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

                    var textBlock = new TextBlock { Text = "DEVICE: " + deviceTest.DeviceName, Style = textStyle };
                    Grid.SetRow(textBlock, row++);
                    // The device name spans the first two columns, leaving the third empty.
                    Grid.SetColumnSpan(textBlock, 2);
                    TestReport.Children.Add(textBlock);

                    // A device with no tests gets only its name row and the spacer, with no
                    // header.
                    if (deviceTest.Tests.Any())
                    {
                        // The borders are added before the row's text blocks, so they come earlier
                        // in the Children order and draw behind the text.
                        for (int i = 0; i < 3; i++)
                        {
                            var border = new Border { BorderBrush = blackBrush, BorderThickness = new Thickness(1) };
                            Grid.SetRow(border, row);
                            Grid.SetColumn(border, i);
                            TestReport.Children.Add(border);
                        }
                        TestReport.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                        textBlock = new TextBlock { Text = "TEST", Style = textStyle };
                        Grid.SetRow(textBlock, row);
                        TestReport.Children.Add(textBlock);

                        TestReport.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                        textBlock = new TextBlock { Text = "RESULT", Style = textStyle };
                        Grid.SetRow(textBlock, row);
                        Grid.SetColumn(textBlock, 1);
                        TestReport.Children.Add(textBlock);

                        TestReport.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                        textBlock = new TextBlock { Text = "REQUIRED", Style = textStyle };
                        // Incrementing here, on the third header cell, moves the following test
                        // rows below the header.
                        Grid.SetRow(textBlock, row++);
                        Grid.SetColumn(textBlock, 2);
                        TestReport.Children.Add(textBlock);

                        foreach (Test test in deviceTest.Tests)
                        {
                            for (int i = 0; i < 3; i++)
                            {
                                var border = new Border { BorderBrush = blackBrush, BorderThickness = new Thickness(1) };
                                Grid.SetRow(border, row);
                                Grid.SetColumn(border, i);
                                TestReport.Children.Add(border);
                            }
                            TestReport.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                            textBlock = new TextBlock { Text = test.Description, Style = textStyle };
                            Grid.SetRow(textBlock, row);
                            TestReport.Children.Add(textBlock);

                            TestReport.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                            // The Result text wins, and the status name is the fallback when
                            // Result is null or empty; SendReport uses the same rule.
                            textBlock = new TextBlock { Text = string.IsNullOrEmpty(test.Result) ? test.Status.ToString() : test.Result, Style = textStyle };
                            Grid.SetRow(textBlock, row);
                            Grid.SetColumn(textBlock, 1);
                            TestReport.Children.Add(textBlock);

                            TestReport.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                            // Only OPTIONAL tests count as not required; every other status shows
                            // "YES".
                            textBlock = new TextBlock { Text = test.Status == TestStatus.OPTIONAL ? "NO" : "YES", Style = textStyle };
                            Grid.SetRow(textBlock, row++);
                            Grid.SetColumn(textBlock, 2);
                            TestReport.Children.Add(textBlock);
                        }
                    }

                    TestReport.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    // An empty, fixed-height block acts as a gap between devices.
                    textBlock = new TextBlock { Height = 10 };
                    Grid.SetRow(textBlock, row++);
                    TestReport.Children.Add(textBlock);
                }
            }
        }

        private void SendReport()
        {
            // Both conditions must hold. A null or empty address, or one the attribute rejects,
            // goes to the validation-failure dialog below.
            if (EmailValidator.IsValid(EmailAddress) && !string.IsNullOrEmpty(EmailAddress))
            {

                // With no tests the method only logs a warning, and the user sees no dialog.
                if (DeviceTests != null)
                {
                    string report = string.Empty;

                    try
                    {

                        // Header lines come from the ViewLoaded strings. Each test becomes one
                        // line; for example, an OPTIONAL test with an empty Result gives "TEST:
                        // <description>, RESULT: OPTIONAL, REQUIRED: NO".
                        var sb = new StringBuilder();
                        sb.AppendLine(KioskName);
                        sb.AppendLine(MacAddress);
                        sb.AppendLine(TVID);
                        sb.AppendLine();

                        foreach (DeviceTest deviceTest in DeviceTests)
                        {
                            sb.AppendLine("DEVICE: " + deviceTest.DeviceName);

                            foreach (Test test in deviceTest.Tests)
                            {
                                string required = test.Status == TestStatus.OPTIONAL ? "NO" : "YES";
                                string result = string.IsNullOrEmpty(test.Result) ? test.Status.ToString() : test.Result;

                                sb.AppendLine("TEST: " + test.Description + ", RESULT: " + result + ", REQUIRED: " + required);
                            }
                            sb.AppendLine();
                        }

                        report = sb.ToString();

                        // The subject ends with the configured kiosk name, and the report text is
                        // the message body.
                        DatabaseService.MessageExtension.CreateNew(DatabaseService.MessageTypes.EMAIL, EmailAddress, "Device Test Report for Kiosk " + name, report, null, "");

                        // The success dialog shows ReceiptEmailSentSuccessfullyControl with a 2000
                        // ms timeout named "EmailSent".
                        MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage { UserControlType = typeof(ReceiptEmailSentSuccessfullyControl), DialogTimeout = new DialogTimeoutMessage { Name = "EmailSent", Timeout = 2000 } }, "EmailSent"));

                        // Cleared only after the message was created and the dialog sent, so a
                        // failure earlier in the try keeps the address for a retry.
                        EmailAddress = string.Empty;
                    }
                    catch (Exception ex)
                    {
                        // On an exception no dialog is sent, so the screen stays as it was.
                        logger.Error(ex, "There was an exception while attempting to generate a test report");
                    }
                }
                else
                {
                    logger.Warn("No device tests were available for reporting");
                    return;
                }

            }
            else
            {
                // The shared failure view model is filled in before the message is sent, so the
                // dialog can show the rejected address and knows to return to this screen.
                var vm = SimpleIoc.Default.GetInstance<ReceiptEmailValidationFailedViewModel>();
                vm.ReturnType = typeof(AdminSendTestsReportControl);
                vm.Email = EmailAddress;
                // This dialog uses a 3000 ms timeout, longer than the success dialog's.
                MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage { UserControlType = typeof(ReceiptEmailValidationFailedControl), DialogTimeout = new DialogTimeoutMessage { Name = "EmailValidationFail", Timeout = 3000 } }, "EmailValidationFailed"));
            }
        }

        /// <summary>
        /// Clears the address so the next visit starts empty, then asks for the send-report dialog
        /// to close with no replacement control.
        /// </summary>
        private void Cancel()
        {
            EmailAddress = string.Empty;
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage { UserControlType = null }, "CloseSendReport"));
        }
    }
}
