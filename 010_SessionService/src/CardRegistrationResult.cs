/*
 * Registration outcome, a timeout, success or error status, with an accompanying message.
 */
namespace SessionService
{
    public enum RegistrationResult
    {
       TIMEOUT, SUCCESS, ERROR
    }
    public class CardRegistrationResult
    {
        public RegistrationResult RegistrationResult { get; set; }

        public string Message { get; set; }
    }
}
