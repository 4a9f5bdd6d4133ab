/*
 * Holds a single Visible flag for the help menu.
 */
namespace Discover.Ui.Model
{
    public class HelpMenuVisible
    {
        public bool Visible { get; set; }
    }
}
