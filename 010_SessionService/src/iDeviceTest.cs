/*
 * Extends iSessionActivity with one event that delivers DeviceTestResult values to subscribers.
 */
namespace SessionService
{
    using System;

    public interface iDeviceTest : iSessionActivity
    {
        event EventHandler<DeviceTestResult> TestPerformed;
    }
}
