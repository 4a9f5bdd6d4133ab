/*
 * Code-behind for the checkout view; it only builds its XAML layout.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class CheckoutControl : UserControl
    {
        public CheckoutControl()
        {
            InitializeComponent();
        }
    }
}
