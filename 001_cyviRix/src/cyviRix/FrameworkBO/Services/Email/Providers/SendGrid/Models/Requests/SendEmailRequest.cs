/*
 * Describes sending one message: it carries the SendGridMessage itself rather than a Body string,
 * is flagged Async, and expects 202 Accepted.
 */
using SendGrid.Helpers.Mail;

namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Requests
{
    using System.Net;

    public class SendEmailRequest : SendGridNorsaviaRequestBase
    {
        public SendEmailRequest(SendGridMessage sendGridMessage)
        {
            this.SendGridMessage = sendGridMessage;
            this.Resource = "mail/send";
            this.Method = "POST";
            this.Async = true;
            this.SuccessHttpStatusCode = HttpStatusCode.Accepted;
        }
    }
}
