/*
 * Holds the client id and scope of a token request, and the access token and type returned.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class AuthBodyDto : PayloadMessageBase
    {
        public string client_id { get; set; }
        public string scope { get; set; }
    }

    public class AuthTokenDto
    {
        public string access_token;
        public string token_type;
    }
}
