using FDBDataConnection;
using cyviRix.Framework.Interfaces;

namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses
{
    /// <summary>
    /// Interface for norsavia related responses.
    /// </summary>
    public interface ISendGridNorsaviaResponse
    {
        /// <summary>
        /// Raw response string from norsavia.
        ///
        /// By design response needs to have a raw response available for use in failsafes, if we need that to delegate.
        /// </summary>
        string ResponseRaw { get; set; }

        /// <summary>
        /// Raw message send to norsavia.
        /// </summary>
        string RequestRaw { get; set; }

        /// <summary>
        /// Responding object is capable to process the norsavia response contents.
        /// </summary>
        /// <param name="value"></param>
        void ProcessRawContent(string value);

        /// <summary>
        /// Outcome of processing the raw content, kept beside the raw request and response strings.
        /// </summary>
        ActionResult Result { get; set; }
    }
}
