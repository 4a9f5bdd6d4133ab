/*
 * Code-behind with no logic beyond loading the control's XAML content.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class StoredValueAddCashControl : UserControl
    {
        public StoredValueAddCashControl()
        {
            InitializeComponent();
        }
    }
}
