/*
 * Code-behind for the admin device tests view; it just loads its XAML.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class AdminDeviceTestsControl : UserControl
    {
        public AdminDeviceTestsControl()
        {
            InitializeComponent();
        }
    }
}
