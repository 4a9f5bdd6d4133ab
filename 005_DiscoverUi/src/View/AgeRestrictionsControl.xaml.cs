/*
 * Code-behind for the age restrictions view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class AgeRestrictionsControl : UserControl
    {
        public AgeRestrictionsControl()
        {
            InitializeComponent();
        }
    }
}
