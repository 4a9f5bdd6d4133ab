/*
 * Holds one error's code, field name and message, with no logic.
 */
namespace CreditHandler
{
    public class ErrorDTO
    {
        public string ErrorCode { get; set; }
        public string FieldName { get; set; }
        public string Message { get; set; }
    }
}
