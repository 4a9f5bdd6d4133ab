/*
 * Code-behind for the add-cash processing view; it just loads its XAML.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class AddCashProcessingControl : UserControl
    {
        public AddCashProcessingControl()
        {
            InitializeComponent();
        }
    }
}
