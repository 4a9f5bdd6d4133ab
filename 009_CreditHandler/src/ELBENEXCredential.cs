/*
 * Connection settings for one ELBENEX terminal type; ELBENEXConfiguration holds a list of them,
 * one per type in its defaults.
 */
namespace CreditHandler
{
    public class ELBENEXCredential
    {
        public ELBENEXTerminalType TerminalType { get; set; }
        public string Uri { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Token { get; set; }
        public string SerialNumber { get; set; }
    }
}
