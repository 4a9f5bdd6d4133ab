/*
 * Response shape that nests a ResponseStatusDTO for error details and a ResultDTO for the outcome,
 * alongside status text, a completion flag and account display fields; it has no logic.
 */
namespace CreditHandler
{
    public class ResponseDTO
    {
        public string Status { get; set; }
        public ResponseStatusDTO ResponseStatus { get; set; }
        public bool IsCompleted { get; set; }
        public ResultDTO Result { get; set; }
        public string OneCardTransID { get; set; }
        public string StandardAccountID { get; set; }
        public string DisplayAccountID { get; set; }
        public string DisplayAccountType { get; set; }
        public string AccountFullName { get; set; }
        public string AccountPreferredName { get; set; }
    }
}
