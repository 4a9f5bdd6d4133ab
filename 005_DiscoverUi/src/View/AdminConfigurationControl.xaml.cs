/*
 * Code-behind for the admin configuration view; it only builds its XAML layout.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class AdminConfigurationControl : UserControl
    {
        public AdminConfigurationControl()
        {
            InitializeComponent();
        }
    }
}
