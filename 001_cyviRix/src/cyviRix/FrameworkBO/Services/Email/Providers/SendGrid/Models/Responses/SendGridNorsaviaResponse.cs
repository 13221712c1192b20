/*
 * Holds the outcome of one provider call: an ActionResult, typed content, and the raw request and
 * response text. ProcessRawContent fills Content from the body.
 */
using cyviRix.Framework.Interfaces;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses
{
    public abstract partial class SendGridNorsaviaResponse<TContent> : ISendGridNorsaviaResponse
    {
        /// <summary>
        /// Internal, so only types in this assembly derive from it; Result starts non-null.
        /// </summary>
        internal SendGridNorsaviaResponse()
        {
            this.Result = new ActionResult();
            this.Content = default(TContent);
        }

        public cyviRix.Framework.Interfaces.ActionResult Result { get; set; }

        public TContent Content { get; set; }

        public string ResponseRaw { get; set; }

        public string RequestRaw { get; set; }
    }

    public partial class SendGridNorsaviaResponse<TContent>
    {
        public void ProcessRawContent(string value)
        {
            // Null or empty input leaves Content at its default.
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            // String content is stored verbatim; any other type is deserialized from JSON.
            if (typeof(TContent).Name == typeof(string).Name)
            {
                this.Content = (TContent)(object)value;
            }
            else
            {
                this.Content = (TContent)JsonConvert.DeserializeObject(value, typeof(TContent));
            }
        }
    }
}
