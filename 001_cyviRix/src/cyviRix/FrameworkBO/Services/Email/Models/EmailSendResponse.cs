using cyviRix.Framework.Interfaces;

namespace cyviRix.FrameworkBO.Services.Email.Models
{
    /// <summary>
    /// Result of sending an email, with the raw request and response exchanged with the provider.
    /// </summary>
    public class EmailSendResponse
    {
        public ActionResult Result { get; set; }

        public string RequestRaw { get; set; }

        public string ResponseRaw { get; set; }
    }
}
