/*
 * Code-behind for the checkout vending-processing view; it just loads its XAML.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class CheckoutProcessingVendingControl : UserControl
    {
        public CheckoutProcessingVendingControl()
        {
            InitializeComponent();
        }
    }
}
