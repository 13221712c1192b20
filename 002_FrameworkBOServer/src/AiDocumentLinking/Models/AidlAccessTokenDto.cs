/*
 * Carries an access token string with optional sent and replied timestamps.
 */
namespace FrameworkBO.Server.AiDocumentLinking.Models
{
    public class AidlAccessTokenDto
    {
        public string AccessToken;

        public DateTime? SentDateTime { get; set; }
        public DateTime? RepliedDateTime { get; set; }
    }
}
