namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Requests
{
    using System.Net;

    public class UnsubscribeGroupCreateRequest : SendGridNorsaviaRequestBase
    {
        public UnsubscribeGroupCreateRequest(string name, string description)
        {
            this.Resource = "asm/groups";
            this.Method = "POST";
            this.Async = false;
            // The name and description are concatenated straight into the JSON, so quotes or
            // backslashes in them change the body. Success is 201 Created.
            this.Body = "{\"name\":\"" + name + "\", \"description\":\"" + description + "\"}";
            this.SuccessHttpStatusCode = HttpStatusCode.Created;
        }
    }
}
