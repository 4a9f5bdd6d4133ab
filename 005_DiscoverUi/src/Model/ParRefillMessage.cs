/*
 * Has no data, so its type alone is the signal. The planogram view refreshes its current row when
 * it receives this type.
 */
namespace Discover.Ui.Model
{
    public class ParRefillMessage
    {
    }
}
