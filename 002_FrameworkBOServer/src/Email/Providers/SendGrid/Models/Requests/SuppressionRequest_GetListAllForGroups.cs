/*
 * Builds a synchronous GET of asm/suppressions expecting 200 OK, with Body and QueryParams left
 * unset.
 */
using System.Net;

namespace FrameworkBO.Server.Email.Providers.SendGrid.Models.Requests
{
    public class SuppressionRequest_GetListAllForGroups : SendGridNorsaviaRequestBase
    {
        public SuppressionRequest_GetListAllForGroups()
        {
            Resource = "asm/suppressions";
            Method = "GET";
            Async = false;
            SuccessHttpStatusCode = HttpStatusCode.OK;
        }
    }
}
