/*
 * Code-behind for the dialog message view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class DialogMessageControl : UserControl
    {
        public DialogMessageControl()
        {
            InitializeComponent();
        }
    }
}
