/*
 * Code-behind that only loads the control's XAML content when constructed.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class ReceiptSMSControl : UserControl
    {
        public ReceiptSMSControl()
        {
            InitializeComponent();
        }
    }
}
