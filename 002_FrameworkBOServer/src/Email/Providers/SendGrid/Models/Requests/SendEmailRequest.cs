/*
 * Wraps a SendGridMessage for a POST to mail/send, flagged Async and expecting 202 Accepted, and
 * leaves Body unset.
 */
using SendGrid.Helpers.Mail;
using System.Net;

namespace FrameworkBO.Server.Email.Providers.SendGrid.Models.Requests
{
    public class SendEmailRequest : SendGridNorsaviaRequestBase
    {
        public SendEmailRequest(SendGridMessage sendGridMessage)
        {
            SendGridMessage = sendGridMessage;
            Resource = "mail/send";
            Method = "POST";
            Async = true;
            SuccessHttpStatusCode = HttpStatusCode.Accepted;
        }
    }
}
