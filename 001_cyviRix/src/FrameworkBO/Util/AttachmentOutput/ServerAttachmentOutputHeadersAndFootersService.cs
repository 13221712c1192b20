using System.Collections.Specialized;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.Util.AttachmentOutput;

namespace FrameworkBO.Util.AttachmentOutput
{
    /// <summary>
    /// Used by the apps to add a header and footer page to a doc/pdf attachment.
    ///     This is the implementation for the Server project
    /// </summary>
    public class ServerAttachmentOutputHeadersAndFootersService : IAttachmentOutputHeadersAndFootersService
    {
        private readonly IAttachmentFormatterFactory _attachmentFormatterFactory;

        public ServerAttachmentOutputHeadersAndFootersService(IAttachmentFormatterFactory attachmentFormatterFactory)
        {
            _attachmentFormatterFactory = attachmentFormatterFactory;
        }

        /// <summary>
        /// Adds a header page to and optionally a footer page to the doc/pdf attachment, according to the PrintingOptions,Header and Footer properties of the objects
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="fileNameWithExtension"></param>
        /// <param name="parameters"></param>
        public byte[] AddHeadersAndFootersIfMissing(NameValueCollection parameters, byte[] bytes, string fileNameWithExtension)
        {
            // A new helper is created for each call, working on the given bytes and file name.
            var attachmentHeadersAndFooters = new AttachmentHeadersAndFooters(_attachmentFormatterFactory, bytes, fileNameWithExtension );
            var task = attachmentHeadersAndFooters.AddHeadersAndFootersIfMissing(parameters);
            // This blocks the calling thread until the async work finishes. A failure comes out
            // wrapped in an AggregateException.
            task.Wait();
            // The helper's bytes are read only after the wait, so the caller gets the result with
            // headers and footers added.
            return attachmentHeadersAndFooters.AttachmentBytes;
        }
    }
}
