/*
 * Synchronous GET of asm/suppressions with no address or group in the path; success is 200 OK.
 */
namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Requests
{
    using System.Net;

    public class SuppressionRequest_GetListAllForGroups : SendGridNorsaviaRequestBase
    {
        public SuppressionRequest_GetListAllForGroups()
        {
            this.Resource = "asm/suppressions";
            this.Method = "GET";
            this.Async = false;

            this.SuccessHttpStatusCode = HttpStatusCode.OK;
        }
    }
}
