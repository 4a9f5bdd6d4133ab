/*
 * Code-behind for the checkout credit-processing view; it just loads its XAML.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class CheckoutProcessingCreditControl : UserControl
    {
        public CheckoutProcessingCreditControl()
        {
            InitializeComponent();
        }
    }
}
