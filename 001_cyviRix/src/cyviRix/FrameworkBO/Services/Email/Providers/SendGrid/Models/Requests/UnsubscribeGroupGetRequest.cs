/*
 * Synchronous GET of a single unsubscribe group, with its id placed in the path; 200 OK is
 * success.
 */
namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Requests
{
    using System.Net;

    public class UnsubscribeGroupGetRequest : SendGridNorsaviaRequestBase
    {
        public UnsubscribeGroupGetRequest(int referenceId)
        {
            this.Resource = $"asm/groups/{referenceId}";
            this.Method = "GET";
            this.Async = false;
            this.SuccessHttpStatusCode = HttpStatusCode.OK;
        }
    }
}
