/*
 * Shared shape of the requests: a relative resource path, an HTTP method, an optional body or
 * message, query parameters, an Async flag, and the status code that counts as success.
 */
using System.Collections.Generic;
using System.Net;
using SendGrid.Helpers.Mail;

namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Requests
{
    public class SendGridNorsaviaRequestBase
    {
        public SendGridMessage SendGridMessage { get; set; }

        public string Body { get; set; }

        public string Method { get; set; }

        public string Resource { get; set; }

        public bool Async { get; set; }

        public List<KeyValuePair<string, string>> QueryParams { get; set; }

        public HttpStatusCode SuccessHttpStatusCode { get; set; }
    }
}
