/*
 * Carries an operator id and a session id, with no logic.
 */
namespace CreditHandler
{
    public class LogoutDTO
    {
        public string OperatorID { get; set; }
        public string SessionID { get; set; }
    }
}
