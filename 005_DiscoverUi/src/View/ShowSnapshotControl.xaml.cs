/*
 * Code-behind whose constructor only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class ShowSnapshotControl : UserControl
    {
        public ShowSnapshotControl()
        {
            InitializeComponent();
        }
    }
}
