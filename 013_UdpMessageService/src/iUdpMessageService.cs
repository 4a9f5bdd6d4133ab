/*
 * Contract for starting, stopping and sending string or object messages.
 */
namespace UdpMessageService {
    public interface iUdpMessageService {
        void SendMessage(string message);
        void SendMessage(object obj);
        void Start();
        void Stop();
    }
}
