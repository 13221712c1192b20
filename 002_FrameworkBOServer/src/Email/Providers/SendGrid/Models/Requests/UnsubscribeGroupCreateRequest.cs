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
            // Name and description are escaped as JSON string content, as in the edit request.
            Body = "{\"name\":\"" + UnsubscribeGroupEditRequest.EscapeJson(name) + "\", \"description\":\"" + UnsubscribeGroupEditRequest.EscapeJson(description) + "\"}";
            SuccessHttpStatusCode = HttpStatusCode.Created;
        }
    }
}
