/*
 * Wraps one Product so it can be sent as a selection message.
 */
using DatabaseService;

namespace Discover.Ui.Model
{
    public class SelectProductMessage
    {
        public Product Product { get; set; }
    }
}
