/*
 * Device test outcomes; Helpers.TestStatus repeats these values and adds RUNNING.
 */
using DeviceService.Devices;

namespace Discover.Ui.Extensions
{
    public enum TestStatus
    {
        PASSED
        , FAILED
        , UNTESTED
        , INCOMPLETE
        , IGNORE
        , OPTIONAL
    }
}
