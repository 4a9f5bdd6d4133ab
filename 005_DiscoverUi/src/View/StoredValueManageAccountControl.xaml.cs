/*
 * Code-behind whose sole work is loading the control's XAML content.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class StoredValueManageAccountControl : UserControl
    {
        public StoredValueManageAccountControl()
        {
            InitializeComponent();
        }
    }
}
