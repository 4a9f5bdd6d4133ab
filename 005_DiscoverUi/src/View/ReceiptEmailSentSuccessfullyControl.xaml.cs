/*
 * Code-behind that only builds this user control from its XAML markup.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class ReceiptEmailSentSuccessfullyControl : UserControl
    {
        public ReceiptEmailSentSuccessfullyControl()
        {
            InitializeComponent();
        }
    }
}
