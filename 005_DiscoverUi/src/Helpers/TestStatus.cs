/*
 * Extensions.TestStatus plus RUNNING; being distinct enum types, the two need an explicit
 * conversion.
 */
using DeviceService.Devices;
using System.Windows.Media.Animation;

namespace Discover.Ui.Helpers
{
    public enum TestStatus
    {
        PASSED
        , FAILED
        , UNTESTED
        , INCOMPLETE
        , IGNORE
        , OPTIONAL
        , RUNNING
    }
}
