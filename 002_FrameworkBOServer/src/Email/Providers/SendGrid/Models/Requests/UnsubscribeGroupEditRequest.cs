using System.Net;

namespace FrameworkBO.Server.Email.Providers.SendGrid.Models.Requests
{
    public class UnsubscribeGroupEditRequest : SendGridNorsaviaRequestBase
    {
        public UnsubscribeGroupEditRequest(
            int referenceId,
            string name,
            string description)
        {
            // The id appears both in the path and in the body.
            Resource = $"asm/groups/{referenceId}";
            Method = "PATCH";
            Async = false;
            // Values are interpolated into JSON unescaped, as in the create request.
            Body = "{" + $"\"id\":{referenceId}, \"name\":\"{name}\", \"description\":\"{description}\"" + "}";
            SuccessHttpStatusCode = HttpStatusCode.OK;
        }
    }
}
