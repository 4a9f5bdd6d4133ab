/*
 * Status part of a ResponseDTO: an error code, a message, a stack trace and an array of ErrorDTO
 * items.
 */
namespace CreditHandler
{
    public class ResponseStatusDTO
    {
        public string ErrorCode { get; set; }
        public string Message { get; set; }
        public string StackTrace { get; set; }
        public ErrorDTO[] Errors { get; set; }
    }
}
