/*
 * Code-behind that does nothing beyond loading its XAML content.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class VendControl : UserControl
    {
        public VendControl()
        {
            InitializeComponent();
        }
    }
}
