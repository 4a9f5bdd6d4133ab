/*
 * Code-behind that only builds the control from its XAML markup.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class RedeemPromoCodeControl : UserControl
    {
        public RedeemPromoCodeControl()
        {
            InitializeComponent();
        }
    }
}
