/*
 * Code-behind for the insufficient-funds checkout failure view; it only loads its XAML markup.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class CheckoutFailureInsufficientFundsControl : UserControl
    {
        public CheckoutFailureInsufficientFundsControl()
        {
            InitializeComponent();
        }
    }
}
