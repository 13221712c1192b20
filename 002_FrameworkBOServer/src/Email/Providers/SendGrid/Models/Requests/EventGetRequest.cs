/*
 * Describes a synchronous GET of user/webhooks/event/settings with an empty body, with 200 OK
 * counted as success.
 */
using System.Net;

namespace FrameworkBO.Server.Email.Providers.SendGrid.Models.Requests
{
    public class EventGetRequest : SendGridNorsaviaRequestBase
    {
        public EventGetRequest()
        {
            Body = "";
            Resource = "user/webhooks/event/settings";
            Method = "GET";
            Async = false;
            SuccessHttpStatusCode = HttpStatusCode.OK;
        }
    }
}
