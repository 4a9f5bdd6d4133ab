/*
 * Holds a single Visible flag for the all-products display.
 */
namespace Discover.Ui.Model
{
    public class AllProductVisible
    {
        public bool Visible { get; set; }
    }
}
