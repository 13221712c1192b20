/*
 * Synchronous GET of all unsubscribe groups at asm/groups, with 200 OK as success.
 */
namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Requests
{
    using System.Net;

    public class UnsubscribeGroupGetListRequest : SendGridNorsaviaRequestBase
    {
        public UnsubscribeGroupGetListRequest()
        {
            this.Resource = "asm/groups";
            this.Method = "GET";
            this.Async = false;
            this.SuccessHttpStatusCode = HttpStatusCode.OK;
        }
    }
}
