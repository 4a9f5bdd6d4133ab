/*
 * Code-behind that only builds this control from its XAML markup.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class ShoppingCartControl : UserControl
    {
        public ShoppingCartControl()
        {
            InitializeComponent();
        }
    }
}
