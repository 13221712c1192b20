namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Requests
{
    using System.Net;
    using System.Web;

    public class UnsubscribeGroupCreateRequest : SendGridNorsaviaRequestBase
    {
        public UnsubscribeGroupCreateRequest(string name, string description)
        {
            this.Resource = "asm/groups";
            this.Method = "POST";
            this.Async = false;
            // The name and description are escaped as JSON string content, as on edit. Success is
            // 201 Created.
            this.Body = "{\"name\":\"" + HttpUtility.JavaScriptStringEncode(name) + "\", \"description\":\"" + HttpUtility.JavaScriptStringEncode(description) + "\"}";
            this.SuccessHttpStatusCode = HttpStatusCode.Created;
        }
    }
}
