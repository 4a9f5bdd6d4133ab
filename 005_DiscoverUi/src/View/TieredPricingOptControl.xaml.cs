/*
 * Code-behind with a constructor that only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class TieredPricingOptControl : UserControl
    {
        public TieredPricingOptControl()
        {
            InitializeComponent();
        }
    }
}
