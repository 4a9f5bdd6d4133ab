/*
 * Hold the JSON shapes for the Lynx token endpoint. GetToken serializes TokenRequestDto as its
 * POST body and reads TokenResponseDto from the reply.
 */
namespace CreditHandler
{
    public class TokenRequestDto
    {
        public string Usr { get; set; }
        public string Pwd { get; set; }
        public string ExpirationUTC { get; set; }
        public string TokenId { get; set; }
    }

    public class TokenResponseDto
    {
        public string Token { get; set; }
        public string ExpirationUTC { get; set; }
        public string TokenId { get; set; }
    }
}
