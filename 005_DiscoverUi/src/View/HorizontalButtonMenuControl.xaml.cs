/*
 * Code-behind for the horizontal button menu; it only builds its XAML layout.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class HorizontalButtonMenuControl : UserControl
    {
        public HorizontalButtonMenuControl()
        {
            InitializeComponent();
        }
    }
}
