/*
 * Code-behind whose constructor just builds the control from its XAML.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class ResolveConflictsControl : UserControl
    {
        public ResolveConflictsControl()
        {
            InitializeComponent();
        }
    }
}
