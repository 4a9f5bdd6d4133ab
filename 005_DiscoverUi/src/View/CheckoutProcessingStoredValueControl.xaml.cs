/*
 * Code-behind for the checkout stored-value processing view; it only loads its XAML markup.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class CheckoutProcessingStoredValueControl : UserControl
    {
        public CheckoutProcessingStoredValueControl()
        {
            InitializeComponent();
        }
    }
}
