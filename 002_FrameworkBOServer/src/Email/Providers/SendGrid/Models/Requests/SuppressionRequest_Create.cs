/*
 * Builds a synchronous POST whose body is a recipient_emails array holding one address, expecting
 * 201 Created.
 */
using System.Net;

namespace FrameworkBO.Server.Email.Providers.SendGrid.Models.Requests
{
    public class SuppressionRequest_Create : SendGridNorsaviaRequestBase
    {
        public SuppressionRequest_Create(
                string emailAddress,
                int? referenceId)
        {
            // Example: referenceId 42 gives asm/groups/42/suppressions, and null gives
            // asm/suppressions/global.
            var resource = referenceId == null
                ? "asm/suppressions/global"
                : $"asm/groups/{referenceId.Value}/suppressions";
            Resource = resource;
            Method = "POST";
            Async = false;
            Body = "{\"recipient_emails\":[\"" + emailAddress + "\"]}";
            SuccessHttpStatusCode = HttpStatusCode.Created;
        }
    }
}
