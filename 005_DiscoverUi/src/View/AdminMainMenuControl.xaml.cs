/*
 * Code-behind for the admin main menu; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class AdminMainMenuControl : UserControl
    {
        public AdminMainMenuControl()
        {
            InitializeComponent();
        }
    }
}
