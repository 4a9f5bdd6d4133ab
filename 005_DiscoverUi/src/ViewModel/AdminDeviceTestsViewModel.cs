/*
 * Builds one pass/fail entry per kiosk device when the view loads, marking each online from the
 * device service. It then takes the device-tests activity from the session, subscribes to its
 * TestPerformed event and asks it for a sensor-board reading. Each reported result is handled on
 * the UI dispatcher: the entry with the matching device type is updated and the list is reassigned
 * so bindings refresh. SendReport hands the same list to the report view model held by SimpleIoc
 * and asks for the report dialog. Exit completes the activity and returns to the admin menu.
 * ViewLoaded must run before the refresh command, ViewUnloaded or Exit, because
 * deviceTestsActivity is null until then.
 */
using ConfigurationService;
using DeviceService;
using DeviceService.Devices;
using Discover.Ui.Activities;
using Discover.Ui.Helpers;
using Discover.Ui.Model;
using Discover.Ui.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using LanguageService;
using SessionService;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Discover.Ui.ViewModel
{
    /// <summary>
    /// Device tests: the device-tests activity takes the focus, and each scan, swipe, bill,
    /// fingerprint or sensor reading it reports marks that device's test passed or failed. The
    /// report screen gets the same list.
    /// </summary>
    public class AdminDeviceTestsViewModel : ViewModelBase
    {
        private iDeviceService deviceService;
        private iSessionService sessionService;
        private iLanguageService languageService;
        private iConfigurationService configurationService;
        private iDeviceTestsActivity deviceTestsActivity;
        /// <summary>
        /// Rebuilt on each load; the result handler changes an entry in place and then assigns a
        /// copy of the list through the property.
        /// </summary>
        private List<DeviceTest> deviceTests;

        public ICommand RefreshSensorBoardCommand { get; private set; }
        public ICommand SendReportCommand { get; private set; }
        public ICommand ExitCommand { get; private set; }
        public ICommand ViewLoadedCommand { get; private set; }
        public ICommand ViewUnloadedCommand { get; private set; }

        public List<DeviceTest> DeviceTests
        {
            get { return deviceTests; }
            set { deviceTests = value; RaisePropertyChanged(nameof(DeviceTests)); }
        }

        public AdminDeviceTestsViewModel(iDeviceService deviceService, iSessionService sessionService, iLanguageService languageService, iConfigurationService configurationService)
        {
            this.deviceService = deviceService;
            this.sessionService = sessionService;
            this.languageService = languageService;
            this.configurationService = configurationService;
            // The lambda reads deviceTestsActivity when the command runs, not when the command is
            // created.
            RefreshSensorBoardCommand = new RelayCommand(() => deviceTestsActivity.RefreshSensorBoard());
            SendReportCommand = new RelayCommand(SendReport);
            ExitCommand = new RelayCommand(Exit);
            ViewLoadedCommand = new RelayCommand(ViewLoaded);
            ViewUnloadedCommand = new RelayCommand(ViewUnloaded);
        }

        private void ViewLoaded()
        {
            // Each entry starts with exactly one Test, which the result handler reaches as
            // Tests[0]; building a new list on every load drops earlier results.
            DeviceTests = new List<DeviceTest>
            {
                NewDeviceTest<iBarcodeScanner>("BARCODE_SCANNER", "SCAN_A_BARCODE"),
                NewDeviceTest<iCardReader>("CARD_READER", "SWIPE_A_CARD"),
                NewDeviceTest<iBillValidator>("BILL_VALIDATOR", "INSERT_A_BILL"),
                NewDeviceTest<iFingerprintScanner>("FINGERPRINT_SCANNER", "SCAN_A_FINGERPRINT"),
                NewDeviceTest<iSensorBoard>("SENSOR_BOARD", "READ_TEMPERATURES"),
            };
            // The list is assigned before the handler is attached, so an incoming result never
            // finds DeviceTests null.
            deviceTestsActivity = sessionService.GetActivity<iDeviceTestsActivity>(true);
            deviceTestsActivity.TestPerformed += DeviceTestsActivity_TestPerformed;
            // Asks for a sensor reading at once instead of waiting for the refresh command.
            deviceTestsActivity.RefreshSensorBoard();
        }

        private void ViewUnloaded()
        {
            // Without this, the next ViewLoaded would add a second subscription and every result
            // would be handled twice.
            deviceTestsActivity.TestPerformed -= DeviceTestsActivity_TestPerformed;
        }

        private DeviceTest NewDeviceTest<T>(string nameKey, string testKey)
        {
            // The as cast yields null when the service returns no device or one that is not an
            // iDevice; the entry then shows as offline.
            var device = deviceService.GetDevice<T>() as iDevice;
            // A key with no translation is shown as the key itself, for example BARCODE_SCANNER.
            var deviceTest = new DeviceTest(typeof(T), languageService.GetValueToUpper(nameKey) ?? nameKey, languageService)
            {
                Tests = new List<Test> { new Test(languageService.GetValueToUpper(testKey) ?? testKey) }
            };
            deviceTest.Online = device != null && device.Status();
            return deviceTest;
        }

        /// <summary>
        /// Results hold the activity type, the pass flag and the message last; the sensor board
        /// sends its readings by sensor number and passes when it has any.
        /// </summary>
        private void DeviceTestsActivity_TestPerformed(object sender, DeviceTestResult result)
        {
            // Invoke runs the update on the UI thread and blocks the thread that raised the event
            // until the update finishes.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // DeviceType holds the typeof(T) passed to NewDeviceTest, so a result for a type
                // that has no entry is ignored.
                var deviceTest = DeviceTests.FirstOrDefault(x => x.DeviceType == result.DeviceType);
                if (deviceTest == null) return;
                var test = deviceTest.Tests[0];
                bool passed;
                // A dictionary as the last value, for example {1: 40, 2: 41}, passes and shows "1:
                // 40, 2: 41"; an empty dictionary fails and shows an empty text.
                if (result.Results.Last() is IDictionary readings)
                {
                    passed = readings.Count > 0;
                    test.Result = string.Join(", ", readings.Keys.Cast<object>().Select(k => k + ": " + readings[k]));
                }
                else
                {
                    // Otherwise the second value must be the bool true; for example [type, false,
                    // "no read"] fails and shows "no read".
                    passed = result.Results.Length > 1 && result.Results[1] is bool pass && pass;
                    test.Result = result.Results.Last()?.ToString();
                }
                deviceTest.UpdateTest(test, passed ? TestStatus.PASSED : TestStatus.FAILED, true);
                // The DeviceTest objects are shared by the old and new lists; only the list
                // reference changes, which makes the setter raise PropertyChanged.
                DeviceTests = new List<DeviceTest>(DeviceTests);
            });
        }

        private void SendReport()
        {
            // The report view model gets this list reference, not a copy, so results that arrive
            // later show there too.
            SimpleIoc.Default.GetInstance<AdminSendTestsReportViewModel>().DeviceTests = DeviceTests;
            MessengerInstance.Send(new NotificationMessage<DialogWindowMessage>(new DialogWindowMessage { UserControlType = typeof(AdminSendTestsReportControl) }, "SendTestsReport"));
        }

        private void Exit()
        {
            // The activity is completed before the menu message is sent.
            sessionService.Complete(deviceTestsActivity);
            MessengerInstance.Send(new NotificationMessage<AdministrativeMenuMessage>(new AdministrativeMenuMessage { UserControlType = typeof(AdminMainMenuControl) }, "ExitDeviceTests"));
        }
    }
}
