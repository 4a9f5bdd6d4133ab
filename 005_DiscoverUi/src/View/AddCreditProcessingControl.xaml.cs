/*
 * Code-behind for the add-credit processing view; it just loads its XAML.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class AddCreditProcessingControl : UserControl
    {
        public AddCreditProcessingControl()
        {
            InitializeComponent();
        }
    }
}
