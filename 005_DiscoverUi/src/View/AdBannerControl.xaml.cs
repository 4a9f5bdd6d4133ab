/*
 * Code-behind for the ad banner view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class AdBannerControl : UserControl
    {
        public AdBannerControl()
        {
            InitializeComponent();
        }
    }
}
