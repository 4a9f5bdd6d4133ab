/*
 * Device test activity that reports each test result and can refresh the sensor board.
 */
using System;

namespace SessionService
{
    public interface iDeviceTestsActivity : iSessionActivity
    {

        event EventHandler<DeviceTestResult> TestPerformed;

        void RefreshSensorBoard();
    }
}
