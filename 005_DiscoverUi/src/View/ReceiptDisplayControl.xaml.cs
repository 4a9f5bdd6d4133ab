/*
 * Code-behind for the receipt display view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class ReceiptDisplayControl : UserControl
    {
        public ReceiptDisplayControl()
        {
            InitializeComponent();
        }
    }
}
