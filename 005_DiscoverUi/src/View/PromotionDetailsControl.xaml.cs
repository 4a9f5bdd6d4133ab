/*
 * Code-behind for the promotion details view; it only builds its XAML layout.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class PromotionDetailsControl : UserControl
    {
        public PromotionDetailsControl()
        {
            InitializeComponent();
        }
    }
}
