/*
 * Code-behind that builds this control from XAML and does nothing more.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class RedeemPromoCodeProcessingControl : UserControl
    {
        public RedeemPromoCodeProcessingControl()
        {
            InitializeComponent();
        }
    }
}
