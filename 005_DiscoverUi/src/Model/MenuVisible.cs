/*
 * Small payload types: several carry one Visible flag for a screen area, one carries whether to
 * show the home button, and ChangeLanguageMessage carries no data at all.
 */
namespace Discover.Ui.Model
{
    public class CameraVisible
    {
        public bool Visible { get; set; }
    }

    public class TimeAndWeatherVisible
    {
        public bool Visible { get; set; }
    }

    public class AdBannerVisible
    {
        public bool Visible { get; set; }
    }

    public class ChangeLanguageMessage
    {
    }

    public class HomeDisplayMessage
    {
        public bool ShowHomeButton { get; set; }
    }

    public class HotButtonsVisible
    {
        public bool Visible { get; set; }
    }
}
