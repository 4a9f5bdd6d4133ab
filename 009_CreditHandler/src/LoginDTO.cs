/*
 * Holds operator, PIN, terminal and expiry values as plain properties with no validation or logic.
 */
namespace CreditHandler
{
    public class LoginDTO
    {
        public string OperatorID { get; set; }
        public string PIN { get; set; }
        public string TerminalID { get; set; }
        public int OriginID { get; set; }
        public int TerminalType { get; set; }
        public int ExpiredInMinutes { get; set; }
    }
}
