using System.Net;
using System.Web;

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
            Body = "{\"name\":\"" + HttpUtility.JavaScriptStringEncode(name) + "\", \"description\":\"" + HttpUtility.JavaScriptStringEncode(description) + "\"}";
            SuccessHttpStatusCode = HttpStatusCode.Created;
        }
    }
}
