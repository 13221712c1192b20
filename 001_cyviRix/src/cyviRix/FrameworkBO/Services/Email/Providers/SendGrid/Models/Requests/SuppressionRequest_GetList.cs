/*
 * Lists suppressions: with no referenceId it reads the unsubscribes resource, otherwise one
 * group's list, so 42 gives asm/groups/42/suppressions. Success is 200 OK.
 */
namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Requests
{
    using System.Net;

    public class SuppressionRequest_GetList : SendGridNorsaviaRequestBase
    {
        public SuppressionRequest_GetList(int? referenceId = null)
        {
            string suffix = referenceId == null ? "suppression/unsubscribes" : $"asm/groups/{referenceId.Value}/suppressions";

            this.Resource = suffix;
            this.Method = "GET";
            this.Async = false;

            this.SuccessHttpStatusCode = HttpStatusCode.OK;
        }
    }
}
