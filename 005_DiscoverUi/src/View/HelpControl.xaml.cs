/*
 * Code-behind for the help view; it only builds its XAML layout.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class HelpControl : UserControl
    {
        public HelpControl()
        {
            InitializeComponent();
        }
    }
}
