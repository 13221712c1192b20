/*
 * Builds a synchronous GET of one group at asm/groups/{referenceId}, for example asm/groups/8,
 * with an empty body and 200 OK as success.
 */
using System.Net;

namespace FrameworkBO.Server.Email.Providers.SendGrid.Models.Requests
{
    public class UnsubscribeGroupGetRequest : SendGridNorsaviaRequestBase
    {
        public UnsubscribeGroupGetRequest(int referenceId)
        {
            Body = "";
            Resource = $"asm/groups/{referenceId}";
            Method = "GET";
            Async = false;
            SuccessHttpStatusCode = HttpStatusCode.OK;
        }
    }
}
