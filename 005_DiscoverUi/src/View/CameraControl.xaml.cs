/*
 * Code-behind for the camera view; it only builds its XAML layout.
 */
using System.Windows.Controls;

namespace Discover.Ui.View
{
    public partial class CameraControl : UserControl
    {
        public CameraControl()
        {
            InitializeComponent();
        }
    }
}
