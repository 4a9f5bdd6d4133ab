/*
 * Code-behind for the operator menu view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class OperatorMenuControl : UserControl
    {
        public OperatorMenuControl()
        {
            InitializeComponent();
        }
    }
}
