/*
 * Code-behind for the present-card view of add credit; loads XAML only.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class AddCreditPresentCardControl : UserControl
    {
        public AddCreditPresentCardControl()
        {
            InitializeComponent();
        }
    }
}
