/*
 * Code-behind for the add-credit failure view; it just loads its XAML.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class AddCreditFailureControl : UserControl
    {
        public AddCreditFailureControl()
        {
            InitializeComponent();
        }
    }
}
