/*
 * Holds the code and message of a declined response.
 */
namespace CreditHandler
{
    public class DeclinedResponseDto
    {
        public string code { get; set; }
        public string message { get; set; }
    }
}
