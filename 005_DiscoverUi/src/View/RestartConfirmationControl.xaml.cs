/*
 * Code-behind that does nothing but load the control's XAML content.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class RestartConfirmationControl : UserControl
    {
        public RestartConfirmationControl()
        {
            InitializeComponent();
        }
    }
}
