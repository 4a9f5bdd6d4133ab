/*
 * Code-behind with no logic beyond loading the control's XAML-defined content.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class ReceiptSMSValidationFailedControl : UserControl
    {
        public ReceiptSMSValidationFailedControl()
        {
            InitializeComponent();
        }
    }
}
