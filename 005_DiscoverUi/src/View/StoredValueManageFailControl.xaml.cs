/*
 * Code-behind that only loads this control's XAML content on construction.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class StoredValueManageFailControl : UserControl
    {
        public StoredValueManageFailControl()
        {
            InitializeComponent();
        }
    }
}
