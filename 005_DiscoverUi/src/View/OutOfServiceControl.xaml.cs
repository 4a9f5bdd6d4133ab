/*
 * Code-behind for the out-of-service view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class OutOfServiceControl : UserControl
    {
        public OutOfServiceControl()
        {
            InitializeComponent();
        }
    }
}
