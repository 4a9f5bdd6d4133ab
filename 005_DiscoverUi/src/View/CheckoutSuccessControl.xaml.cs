/*
 * Code-behind for the checkout success view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class CheckoutSuccessControl : UserControl
    {
        public CheckoutSuccessControl()
        {
            InitializeComponent();
        }
    }
}
