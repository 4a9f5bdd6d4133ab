/*
 * Code-behind for the receipt email view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class ReceiptEmailControl : UserControl
    {
        public ReceiptEmailControl()
        {
            InitializeComponent();
        }
    }
}
