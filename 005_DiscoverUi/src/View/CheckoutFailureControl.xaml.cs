/*
 * Code-behind for the checkout failure view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class CheckoutFailureControl : UserControl
    {
        public CheckoutFailureControl()
        {
            InitializeComponent();
        }
    }
}
