/*
 * Session activity reporting device test results through TestPerformed, with a sensor board
 * refresh.
 */
using SessionService;
using System;

namespace Discover.Ui.Activities
{
    public interface iDeviceTestsActivity : iSessionActivity
    {
        event EventHandler<DeviceTestResult> TestPerformed;

        void RefreshSensorBoard();
    }
}
