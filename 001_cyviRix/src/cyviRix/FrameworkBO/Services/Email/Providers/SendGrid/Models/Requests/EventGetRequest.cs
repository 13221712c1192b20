/*
 * Describes a synchronous GET of the event webhook settings resource, expecting 200 OK as success.
 */
namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Requests
{
    using System.Net;

    public class EventGetRequest : SendGridNorsaviaRequestBase
    {
        public EventGetRequest()
        {
            this.Resource = "user/webhooks/event/settings";
            this.Method = "GET";
            this.Async = false;
            this.SuccessHttpStatusCode = HttpStatusCode.OK;
        }
    }
}
