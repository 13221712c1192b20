/*
 * Builds a synchronous PATCH of asm/groups/{referenceId} whose hand-built JSON body repeats the id
 * and carries the name and description, succeeding on 200 OK.
 */
using System.Net;
using System.Web;

namespace FrameworkBO.Server.Email.Providers.SendGrid.Models.Requests
{
    public class UnsubscribeGroupEditRequest : SendGridNorsaviaRequestBase
    {
        public UnsubscribeGroupEditRequest(
            int referenceId,
            string name,
            string description)
        {
            // Example: referenceId 4 and name Promo give the resource asm/groups/4 and a body that
            // begins {"id":4, "name":"Promo".
            Resource = $"asm/groups/{referenceId}";
            Method = "PATCH";
            Async = false;
            // Values are escaped as JSON string content before interpolation.
            Body = "{" + $"\"id\":{referenceId}, \"name\":\"{HttpUtility.JavaScriptStringEncode(name)}\", \"description\":\"{HttpUtility.JavaScriptStringEncode(description)}\"" + "}";
            SuccessHttpStatusCode = HttpStatusCode.OK;
        }
    }
}
