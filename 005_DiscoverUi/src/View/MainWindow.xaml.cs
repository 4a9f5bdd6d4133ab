/*
 * Sets up the on-screen touch keyboard for text and password boxes when the window is built, takes
 * focus once loaded, and offers a debug-only helper that returns the window to a framed,
 * resizable, non-topmost state.
 */
using System.Diagnostics;
using System.Windows;
using WPFTabTip;
using Window = System.Windows.Window;

namespace Discover.Ui.View
{
    /// <summary>
    ///     Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            TabTipAutomation.BindTo<System.Windows.Controls.TextBox>();
            TabTipAutomation.BindTo<System.Windows.Controls.PasswordBox>();
            // IgnoreAll makes the touch keyboard appear even when a hardware keyboard is attached.
            TabTipAutomation.IgnoreHardwareKeyboard =
                HardwareKeyboardIgnoreOptions.IgnoreAll;
        }

        private void MainWindowLoaded(object sender, RoutedEventArgs e)
        {
            Focus();
        }
        
        /// <summary>
        /// Calls to this method are compiled only when DEBUG is defined.
        /// </summary>
        [Conditional("DEBUG")]
        private void DebugSizing()
        {
            WindowState = WindowState.Normal;
            WindowStyle = WindowStyle.SingleBorderWindow;
            ResizeMode = ResizeMode.CanResize;
            Topmost = false;
        }
    }
}
