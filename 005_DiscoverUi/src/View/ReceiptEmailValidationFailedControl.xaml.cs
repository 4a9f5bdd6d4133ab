/*
 * Code-behind whose constructor just loads the control's XAML-defined content, with no other
 * logic.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class ReceiptEmailValidationFailedControl : UserControl
    {
        public ReceiptEmailValidationFailedControl()
        {
            InitializeComponent();
        }
    }
}
