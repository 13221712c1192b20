/*
 * Builds a synchronous DELETE for one address, leaves Body unset and expects 204 No Content.
 */
using System.Net;

namespace FrameworkBO.Server.Email.Providers.SendGrid.Models.Requests
{
    public class SuppressionRequest_Delete : SendGridNorsaviaRequestBase
    {
        public SuppressionRequest_Delete(
            string emailAddress,
            int? referenceId)
        {
            // Example: referenceId 7 gives asm/groups/7/suppressions/ followed by the address, and
            // null puts the address after asm/suppressions/global/.
            var resource = referenceId == null
                ? $"asm/suppressions/global/{emailAddress}"
                : $"asm/groups/{referenceId.Value}/suppressions/{emailAddress}";
            Resource = resource;
            Method = "DELETE";
            Async = false;
            SuccessHttpStatusCode = HttpStatusCode.NoContent;
        }
    }
}
