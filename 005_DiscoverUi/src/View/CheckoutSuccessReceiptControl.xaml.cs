/*
 * Code-behind for the checkout success receipt view; it just loads its XAML.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class CheckoutSuccessReceiptControl : UserControl
    {
        public CheckoutSuccessReceiptControl()
        {
            InitializeComponent();
        }
    }
}
