/*
 * Once the control has loaded into the visual tree, it gives keyboard focus to the barcode text
 * box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Discover.Ui.View
{
    public partial class ManualBarcodeControl : UserControl
    {
        public ManualBarcodeControl()
        {
            this.InitializeComponent();
            this.Loaded += (s, e) => FocusManager.SetFocusedElement(this, TbBarcodeString);
            
        }
    }
}
