/*
 * Tracks the test state of one device. It holds a list of Test items, an overall TestStatus
 * derived from them and an online flag, and turns each into a brush or localized text. Setting
 * Status stores it and looks up its brush in StatusColors by the status's numeric value. Setting
 * Online picks the ONLINE or OFFLINE text and a green or red brush. UpdateTest records one result
 * and recomputes the overall status, and Reset returns everything to untested. Brushes come from
 * application resources, so a running WPF Application with Green, Red, Gray and Orange resources
 * must exist before construction.
 */
using LanguageService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Discover.Ui.Helpers
{
    public class DeviceTest
    {
        public Type DeviceType { get; set; }

        public string DeviceName { get; set; }

        public string State { get; private set; }

        public Brush StatusColor { get; private set; }

        public Brush OnlineColor { get; private set; }

        public List<Test> Tests { get; set; }

        public List<Brush> StatusColors { get; private set; }

        private TestStatus _status;

        public TestStatus Status
        {
            get
            {
                return _status;
            }

            set
            {
                _status = value;
                // IGNORE spreads to every test and clears its Tested flag, while other statuses
                // leave the tests alone. Tests stays null until a caller assigns it, hence the
                // check.
                if (value == TestStatus.IGNORE && Tests != null)
                {
                    Tests.ForEach(x =>
                    {
                        x.Status = TestStatus.IGNORE;
                        x.Tested = false;
                    });
                }

                SetStatusColor(value);
            }
        }

        private bool _online;

        public bool Online
        {
            get
            {
                return _online;
            }

            set
            {
                _online = value;
                SetOnlineState(value);
            }
        }

        private iLanguageService languageService;

        public DeviceTest(string name, iLanguageService languageService)
        {
            this.languageService = languageService;
            Init(null, name);
        }

        public DeviceTest(Type deviceType, string name, iLanguageService languageService)
        {
            this.languageService = languageService;
            Init(deviceType, name);
        }

        private void Init(Type deviceType, string name)
        {
            // Seven brushes indexed by the integer value of TestStatus, so their order must follow
            // that enum. The list must exist before Status is first set, because the setter reads
            // it.
            StatusColors = new List<Brush>()
            {
                Application.Current.FindResource("Green") as System.Windows.Media.SolidColorBrush,
                Application.Current.FindResource("Red") as System.Windows.Media.SolidColorBrush,
                Application.Current.FindResource("Gray") as System.Windows.Media.SolidColorBrush,
                Application.Current.FindResource("Orange") as System.Windows.Media.SolidColorBrush,
                Application.Current.FindResource("Gray") as System.Windows.Media.SolidColorBrush,
                Application.Current.FindResource("Gray") as System.Windows.Media.SolidColorBrush,
                Application.Current.FindResource("Orange") as System.Windows.Media.SolidColorBrush,
            };

            DeviceType = deviceType;
            DeviceName = name;
            // Assigning through the property also sets StatusColor. Tests is still null here, so
            // nothing spreads to the tests.
            Status = TestStatus.UNTESTED;
            // Calls the helper directly so State and OnlineColor get values, even though _online
            // already defaults to false.
            SetOnlineState(false);
        }

        /// <summary>
        /// Resets all tests to Untested
        /// </summary>
        public void Reset()
        {
            Status = TestStatus.UNTESTED;
            if (Tests != null)
            {
                Tests.ForEach(x =>
                {
                    x.Status = TestStatus.UNTESTED;
                    x.Tested = false;
                    x.Result = string.Empty;
                });
            }
        }

        /// <summary>
        /// Update a Test. DeviceTest will be Incomplete, Failed or Passed
        /// </summary>
        /// <param name="t"></param>
        /// <param name="status"></param>
        /// <param name="online"></param>
        public void UpdateTest(Test t, TestStatus status, bool? online = null)
        {
            if (online.HasValue)
            {
                Online = online.Value;
            }
            // Matching uses reference equality, since Test does not override ==, so only that
            // exact instance is updated. A test not in the list changes nothing, but the overall
            // status is still recomputed.
            Tests.Where(x => x == t).ToList().ForEach(x =>
                {
                    x.Status = status;
                    x.Tested = true;
                });

            // Untested outranks failed: with one test untested and another failed, the status is
            // INCOMPLETE. When every test has run and none failed, Status is PASSED.
            if (Tests.Any(x => x.Status == TestStatus.UNTESTED))
            {
                Status = TestStatus.INCOMPLETE;
            }
            else if (Tests.Any(x => x.Status == TestStatus.FAILED))
            {
                Status = TestStatus.FAILED;
            }
            else
            {
                // IGNORE counts as neither untested nor failed, so a list of PASSED and IGNORE
                // tests ends here as PASSED.
                Status = TestStatus.PASSED;
            }
        }

        private void SetStatusColor(TestStatus status)
        {
            // ElementAt throws when the status's integer value is 7 or more, which is past the end
            // of StatusColors.
            StatusColor = StatusColors.ElementAt((int)status);
        }

        private void SetOnlineState(bool online)
        {
            // The text is looked up when the flag changes, so State keeps the old language until
            // Online is set again.
            State = online ? languageService.GetValue("ONLINE") : languageService.GetValue("OFFLINE");
            OnlineColor = online ? Application.Current.FindResource("Green") as System.Windows.Media.SolidColorBrush : Application.Current.FindResource("Red") as System.Windows.Media.SolidColorBrush;
        }
    }
}
