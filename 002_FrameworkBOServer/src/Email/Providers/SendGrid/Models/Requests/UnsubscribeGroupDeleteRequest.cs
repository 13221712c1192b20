/*
 * Builds a synchronous DELETE of asm/groups/{referenceId}, for example asm/groups/3, with an empty
 * body and 204 No Content as success.
 */
using System.Net;

namespace FrameworkBO.Server.Email.Providers.SendGrid.Models.Requests
{
    public class UnsubscribeGroupDeleteRequest : SendGridNorsaviaRequestBase
    {
        public UnsubscribeGroupDeleteRequest(int referenceId)
        {
            Body = "";
            Resource = $"asm/groups/{referenceId}";
            Method = "DELETE";
            Async = false;
            SuccessHttpStatusCode = HttpStatusCode.NoContent;
        }
    }
}
