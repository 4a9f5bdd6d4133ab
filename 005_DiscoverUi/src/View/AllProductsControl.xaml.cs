/*
 * Code-behind for the all-products view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class AllProductsControl : UserControl
    {
        public AllProductsControl()
        {
            InitializeComponent();
        }
    }
}
