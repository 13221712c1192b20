using System.Net;

namespace FrameworkBO.Server.Email.Providers.SendGrid.Models.Requests
{
    public class UnsubscribeGroupCreateRequest : SendGridNorsaviaRequestBase
    {
        public UnsubscribeGroupCreateRequest(string name, string description)
        {
            Resource = "asm/groups";
            Method = "POST";
            Async = false;
            // Name and description are concatenated into the JSON string without escaping.
            Body = "{\"name\":\"" + name + "\", \"description\":\"" + description + "\"}";
            SuccessHttpStatusCode = HttpStatusCode.Created;
        }
    }
}
