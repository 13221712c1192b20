/*
 * Builds a synchronous GET of the asm/groups collection with an empty body, expecting 200 OK.
 */
using System.Net;

namespace FrameworkBO.Server.Email.Providers.SendGrid.Models.Requests
{
    public class UnsubscribeGroupGetListRequest : SendGridNorsaviaRequestBase
    {
        public UnsubscribeGroupGetListRequest()
        {
            Body = "";
            Resource = "asm/groups";
            Method = "GET";
            Async = false;
            SuccessHttpStatusCode = HttpStatusCode.OK;
        }
    }
}
