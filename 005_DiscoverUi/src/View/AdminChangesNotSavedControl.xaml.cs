/*
 * Code-behind for the admin changes-not-saved view; it just loads its XAML.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class AdminChangesNotSavedControl : UserControl
    {
        public AdminChangesNotSavedControl()
        {
            InitializeComponent();
        }
    }
}
