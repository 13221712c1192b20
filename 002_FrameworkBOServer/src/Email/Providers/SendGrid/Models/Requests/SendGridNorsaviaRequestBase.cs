/*
 * Holds what each request subclass sets for one API call: resource path, HTTP method, body or
 * SendGridMessage, query parameters, an Async flag and the success status code.
 */
using SendGrid.Helpers.Mail;
using System.Collections.Generic;
using System.Net;

namespace FrameworkBO.Server.Email.Providers.SendGrid.Models.Requests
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
