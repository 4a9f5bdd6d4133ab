/*
 * Code-behind whose constructor just builds the control from its XAML markup, nothing else.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class StoredValueManageProcessingControl : UserControl
    {
        public StoredValueManageProcessingControl()
        {
            InitializeComponent();
        }
    }
}
