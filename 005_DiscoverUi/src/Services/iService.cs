/*
 * Minimal lifecycle contract: Start and Stop, taking no arguments and returning nothing.
 */
namespace Discover.Ui.Services
{
    public interface iService
    {
        void Start();
        void Stop();
    }
}
