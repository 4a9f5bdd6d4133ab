/*
 * Code-behind for the add-credit success view; it just loads its XAML.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class AddCreditSuccessControl : UserControl
    {
        public AddCreditSuccessControl()
        {
            InitializeComponent();
        }
    }
}
