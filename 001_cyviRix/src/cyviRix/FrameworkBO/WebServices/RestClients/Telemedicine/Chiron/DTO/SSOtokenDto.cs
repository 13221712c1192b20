/*
 * Token shapes: an access token with its type and lifetime, and an outbound SSO token request.
 */
namespace cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.DTO
{
    public class AccessToken
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        /// <summary>
        /// expires_in is a long, so large lifetimes fit.
        /// </summary>
        public long expires_in { get; set; }
    }

    public class SSOTokenDto_Out
    {
        public string user_uuid { get; set; }
        public string token { get; set; }
        public string timestamp { get; set; }
        public string client_uuid { get; set; }
    }
}
