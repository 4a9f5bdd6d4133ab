/*
 * Models a device under test for a WPF screen. DeviceTest holds a list of Test items, derives an
 * overall TestStatus from them, and exposes brushes and an ONLINE/OFFLINE label taken from
 * application resources. Setting Status or Online refreshes the matching brush, Reset returns
 * every test to untested, and UpdateTest marks one test and recomputes the device status.
 * Constructing a DeviceTest needs a running Application that defines the Green, Red, Gray and
 * Orange resources.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Discover.Ui
{
    public class DeviceTest
    {
        private TestStatus _status;
        private bool _online;

        public System.Type DeviceType { get; set; }
        public string DeviceName { get; set; }
        public string State { get; private set; }
        public Brush StatusColor { get; private set; }
        public Brush OnlineColor { get; private set; }
        public List<Test> Tests { get; set; }
        /// <summary>
        /// Indexed by the TestStatus value: positions 0 to 5 hold Green, Red, Gray, Orange, Gray
        /// and Gray.
        /// </summary>
        public List<Brush> StatusColors { get; private set; }

        public TestStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;

                // Ignoring the device also marks each of its tests IGNORE and clears their Tested
                // flag.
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

        public DeviceTest(string name)
        {
            Init(null, name);
        }

        public DeviceTest(System.Type deviceType, string name)
        {
            Init(deviceType, name);
        }


        private void Init(System.Type deviceType, string name)
        {
            StatusColors = new List<Brush>
            {
                Application.Current.FindResource("Green") as SolidColorBrush,
                Application.Current.FindResource("Red") as SolidColorBrush,
                Application.Current.FindResource("Gray") as SolidColorBrush,
                Application.Current.FindResource("Orange") as SolidColorBrush,
                Application.Current.FindResource("Gray") as SolidColorBrush,
                Application.Current.FindResource("Gray") as SolidColorBrush
            };

            DeviceType = deviceType;
            DeviceName = name;

            // Sets the brush and label directly, not through the property setters, so _status and
            // _online keep their default values.
            SetStatusColor(TestStatus.UNTESTED);
            SetOnlineState(false);
        }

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
        /// Tests must be set. t is matched by reference, so only that instance changes. If t is not
        /// in the list, no test changes, but Status is still recomputed and its brush refreshed.
        /// </summary>
        public void UpdateTest(Test t, TestStatus status, bool? online = null)
        {
            if (online.HasValue)
                Online = online.Value;

            Tests.Where(x => x == t).ToList().ForEach(x =>
            {
                x.Status = status;
                x.Tested = true;
            });

            // Any untested test gives INCOMPLETE before failures are considered. When all are
            // tested and none failed, Status is PASSED.
            if(Tests.Any(x => x.Status == TestStatus.UNTESTED))
            {
                Status = TestStatus.INCOMPLETE;
            }
            else if (Tests.Any(x => x.Status == TestStatus.FAILED))
            {
                Status = TestStatus.FAILED;
            }
            else
            {
                // IGNORE counts as neither untested nor failed, so PASSED plus IGNORE gives
                // PASSED, and an empty Tests list also gives PASSED.
                Status = TestStatus.PASSED;
            }
        }

        private void SetStatusColor(TestStatus status)
        {
            // A status whose value falls outside 0 to 5 makes ElementAt throw
            // ArgumentOutOfRangeException.
            StatusColor = StatusColors.ElementAt((int)status);
        }

        private void SetOnlineState(bool online)
        {   
            State = online ? "ONLINE" : "OFFLINE";
            OnlineColor = online ? Application.Current.FindResource("Green") as SolidColorBrush : Application.Current.FindResource("Red") as SolidColorBrush;
        }
    }

    public class Test
    {
        public bool Tested { get; set; }
        public string Description { get; set; }
        public string Result { get; set; }
        public object TestParameter { get; set; }
        public TestStatus Status { get; set; }

        /// <summary>
        /// New tests start untested with an empty Result unless another status is passed.
        /// </summary>
        public Test(string desc, object parameter = null, TestStatus status = TestStatus.UNTESTED)
        {
            Description = desc;
            TestParameter = parameter;
            Tested = false;
            Status = status;
            Result = string.Empty;
        }
    }
}
