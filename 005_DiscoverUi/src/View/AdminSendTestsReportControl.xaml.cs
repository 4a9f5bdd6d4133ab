/*
 * Builds the admin control for sending a tests report and puts keyboard focus on its email field,
 * with the text selected.
 */
using System.Threading.Tasks;
using System.Windows.Controls;

namespace Discover.Ui.View
{
    /// <summary>
    /// Interaction logic for AdminSendTestsReportControl.xaml
    /// </summary>
    public partial class AdminSendTestsReportControl : UserControl
    {
        public AdminSendTestsReportControl()
        {
            InitializeComponent();
            SetupTextBox();
        }

        private async void SetupTextBox()
        {
            // The first await returns control to the constructor, so focus and selection happen
            // about 100 ms later.
            await Task.Delay(100);
            tbEmailAddress.Focus();
            tbEmailAddress.SelectAll();
        }
    }
}
