/*
 * Code-behind for the age restrictions PIN-failed view; it just loads its XAML.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class AgeRestrictionsPinFailedControl : UserControl
    {
        public AgeRestrictionsPinFailedControl()
        {
            InitializeComponent();
        }
    }
}
