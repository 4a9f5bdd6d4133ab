/*
 * Code-behind for the add-cash failure view, loading only its XAML.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class AddCashFailureControl : UserControl
    {
        public AddCashFailureControl()
        {
            InitializeComponent();
        }
    }
}
