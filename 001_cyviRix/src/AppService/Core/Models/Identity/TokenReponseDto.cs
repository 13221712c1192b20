/*
 * Response carrying only an access token string in Access_token.
 */
namespace AppService.Core.Models.Identity
{
    public class TokenReponseDto
    {
        public string Access_token { get; set; }
    }
}
