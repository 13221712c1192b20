/*
 * Deletes the unsubscribe group whose id goes into the path, so 7 gives asm/groups/7; success is
 * 204 No Content.
 */
namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Requests
{
    using System.Net;

    public class UnsubscribeGroupDeleteRequest : SendGridNorsaviaRequestBase
    {
        public UnsubscribeGroupDeleteRequest(int referenceId)
        {
            this.Resource = $"asm/groups/{referenceId}";
            this.Method = "DELETE";
            this.Async = false;
            this.SuccessHttpStatusCode = HttpStatusCode.NoContent;
        }
    }
}
