/*
 * Describes a synchronous PATCH of the event webhook settings. The body is the given EventContent
 * serialized with Json.NET, so its JsonProperty names become the field names, and 200 OK means
 * success.
 */
using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses;

namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Requests
{
    using System.Net;
    using Newtonsoft.Json;

    public class EventPatchRequest : SendGridNorsaviaRequestBase
    {
        public EventPatchRequest(EventContent eventContent)
        {
            this.Resource = "user/webhooks/event/settings";
            this.Method = "PATCH";
            this.Async = false;
            this.Body = JsonConvert.SerializeObject(eventContent);
            this.SuccessHttpStatusCode = HttpStatusCode.OK;
        }
    }
}
