/*
 * A response whose Content keeps the raw body text without JSON parsing.
 */
namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses
{
    public class SendEmailResponse : SendGridNorsaviaResponse<string>
    {
    }
}
