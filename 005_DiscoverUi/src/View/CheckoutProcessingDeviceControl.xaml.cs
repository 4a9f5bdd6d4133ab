/*
 * Code-behind for the checkout device-processing view; it just loads its XAML.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class CheckoutProcessingDeviceControl : UserControl
    {
        public CheckoutProcessingDeviceControl()
        {
            InitializeComponent();
        }
    }
}
