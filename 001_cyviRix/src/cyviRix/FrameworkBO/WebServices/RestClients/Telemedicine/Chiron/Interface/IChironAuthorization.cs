/*
 * Token and login contract: an access token from client credentials at a base URL, an SSO token
 * from an outgoing DTO, and an SSO login URL string.
 */
using cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.DTO;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.Interface
{
    public interface IChironAuthorization
    {
        AccessToken GetAccessToken(string baseUrl, string clientId, string clientSecret);

        AccessToken GetSSOToken(string baseUrl, SSOTokenDto_Out dto);

        string SSOLoginUrl(string ssoUrl, string baseAuthUrl, string user_Id, string clientId, string clientSecret);
    }
}
