/*
 * Builds a GET that reads suppression/unsubscribes when no referenceId is given. Otherwise it
 * reads that group's suppressions, so 5 gives asm/groups/5/suppressions.
 */
using System.Net;

namespace FrameworkBO.Server.Email.Providers.SendGrid.Models.Requests
{
    public class SuppressionRequest_GetList : SendGridNorsaviaRequestBase
    {
        public SuppressionRequest_GetList(int? referenceId = null)
        {
            var resource = referenceId == null
             ? "suppression/unsubscribes"
             : $"asm/groups/{referenceId.Value}/suppressions";
            Resource = resource;
            Method = "GET";
            Async = false;
            SuccessHttpStatusCode = HttpStatusCode.OK;
        }
    }
}
