namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Requests
{
    using System.Net;

    public class UnsubscribeGroupEditRequest : SendGridNorsaviaRequestBase
    {
        public UnsubscribeGroupEditRequest(
            int referenceId,
            string name,
            string description)
        {
            this.Resource = $"asm/groups/{referenceId}";
            this.Method = "PATCH";
            this.Async = false;
            // The id goes both into the route and into the body. The name and description are
            // inserted unescaped, as they are on create.
            this.Body = "{" + $"\"id\":{referenceId}, \"name\":\"{name}\", \"description\":\"{description}\"" + "}";
            this.SuccessHttpStatusCode = HttpStatusCode.OK;
        }
    }
}
