using System.Windows.Controls;
using Discover.Ui.ViewModel;

namespace Discover.Ui.View
{
    public partial class ScreenSaverControl : UserControl
    {
        public ScreenSaverControl()
        {
            InitializeComponent();
            // The view model sizes its banners from the screen saver's size.
            SizeChanged += (sender, e) =>
            {
                var viewModel = (ScreenSaverViewModel)DataContext;
                viewModel.ActualHeight = ActualHeight;
                viewModel.ActualWidth = ActualWidth;
            };
        }
    }
}
