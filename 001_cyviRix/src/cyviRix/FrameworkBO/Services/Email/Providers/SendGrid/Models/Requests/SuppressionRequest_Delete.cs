/*
 * Removes one address from a suppression list, with the address placed in the path. A referenceId
 * selects that group and null selects the global list. Success is 204 No Content.
 */
namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Requests
{
    using System.Net;

    public class SuppressionRequest_Delete : SendGridNorsaviaRequestBase
    {
        public SuppressionRequest_Delete(string emailAddress, int? referenceId)
        {
            string resource = referenceId != null ? $"asm/groups/{(referenceId.Value)}/suppressions/{emailAddress}" : $"asm/suppressions/global/{emailAddress}";

            this.Resource = resource;
            this.Method = "DELETE";
            this.Async = false;

            this.SuccessHttpStatusCode = HttpStatusCode.NoContent;
        }
    }
}
