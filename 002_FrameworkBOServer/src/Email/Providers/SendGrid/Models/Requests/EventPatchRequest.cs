/*
 * Describes a synchronous PATCH of the event webhook settings resource whose body is the given
 * EventContent, succeeding on 200 OK.
 */
using FrameworkBO.Server.Email.Providers.SendGrid.Models.Responses;
using Newtonsoft.Json;
using System.Net;

namespace FrameworkBO.Server.Email.Providers.SendGrid.Models.Requests
{
    public class EventPatchRequest : SendGridNorsaviaRequestBase
    {
        public EventPatchRequest(EventContent eventContent)
        {
            Resource = "user/webhooks/event/settings";
            Method = "PATCH";
            Async = false;
            // Serialized with Json.NET default settings, so property names come from
            // EventContent's attributes or member names.
            Body = JsonConvert.SerializeObject(eventContent);
            SuccessHttpStatusCode = HttpStatusCode.OK;
        }
    }
}
