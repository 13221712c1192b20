namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Requests
{
    using System.Net;
    using System.Web;

    public class UnsubscribeGroupEditRequest : SendGridNorsaviaRequestBase
    {
        public UnsubscribeGroupEditRequest(
            int referenceId,
            string name,
            string description)
        {
            this.Resource = $"asm/groups/{referenceId}";
            this.Method = "PATCH";
            this.Async = false;
            // The id goes both into the route and into the body. The name and description are
            // escaped as JSON string content, as they are on create.
            this.Body = "{" + $"\"id\":{referenceId}, \"name\":\"{HttpUtility.JavaScriptStringEncode(name)}\", \"description\":\"{HttpUtility.JavaScriptStringEncode(description)}\"" + "}";
            this.SuccessHttpStatusCode = HttpStatusCode.OK;
        }
    }
}
