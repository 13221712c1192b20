using System.Net;
using System.Text;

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
            // Values are escaped as JSON string content before interpolation.
            Body = "{" + $"\"id\":{referenceId}, \"name\":\"{EscapeJson(name)}\", \"description\":\"{EscapeJson(description)}\"" + "}";
            SuccessHttpStatusCode = HttpStatusCode.OK;
        }

        internal static string EscapeJson(string value)
        {
            if (value == null) return null;
            var sb = new StringBuilder(value.Length);
            foreach (var c in value)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
