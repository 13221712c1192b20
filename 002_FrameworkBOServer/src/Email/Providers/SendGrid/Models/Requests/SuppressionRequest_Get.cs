/*
 * Builds a synchronous GET for one address against asm/suppressions when forGroups is true and the
 * global path otherwise, with 200 OK as success.
 */
using System.Net;

namespace FrameworkBO.Server.Email.Providers.SendGrid.Models.Requests
{
    public class SuppressionRequest_Get : SendGridNorsaviaRequestBase
    {
        public SuppressionRequest_Get(string emailAddress, bool forGroups)
        {
            var resource = forGroups
                ? $"asm/suppressions/{emailAddress}"
                : $"asm/suppressions/global/{emailAddress}";
            Resource = resource;
            Method = "GET";
            Async = false;
            SuccessHttpStatusCode = HttpStatusCode.OK;
        }
    }
}
