/*
 * Looks up one address: forGroups true uses the asm/suppressions route for it, and false uses the
 * global route. Success is 200 OK.
 */
namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Requests
{
    using System.Net;

    public class SuppressionRequest_Get : SendGridNorsaviaRequestBase
    {
        public SuppressionRequest_Get(string emailAddress, bool forGroups)
        {
            string route = forGroups ? $"asm/suppressions/{emailAddress}" : $"asm/suppressions/global/{emailAddress}";

            this.Resource = route;
            this.Method = "GET";
            this.Async = false;

            this.SuccessHttpStatusCode = HttpStatusCode.OK;
        }
    }
}
