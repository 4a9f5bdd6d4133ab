/*
 * Code-behind for the hot button view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class HotButtonControl : UserControl
    {
        public HotButtonControl()
        {
            InitializeComponent();
        }
    }
}
