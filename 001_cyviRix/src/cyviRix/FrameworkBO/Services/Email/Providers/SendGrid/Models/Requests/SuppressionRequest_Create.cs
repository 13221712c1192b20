/*
 * Adds one address to a suppression list: with a referenceId to that group's suppressions, with
 * null to the global list. The body is a JSON array holding only that address, and 201 Created is
 * success.
 */
namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Requests
{
    using System.Net;

    public class SuppressionRequest_Create : SendGridNorsaviaRequestBase
    {
        public SuppressionRequest_Create(string emailAddress, int? referenceId)
        {
            string resource = referenceId !=null
                ? $"asm/groups/{(referenceId.Value)}/suppressions"
                : "asm/suppressions/global";

            this.Resource = resource;
            this.Method = "POST";
            this.Async = false;
            this.Body = "{\"recipient_emails\":[\"" + emailAddress + "\"]}";

            this.SuccessHttpStatusCode = HttpStatusCode.Created;
        }
    }
}
