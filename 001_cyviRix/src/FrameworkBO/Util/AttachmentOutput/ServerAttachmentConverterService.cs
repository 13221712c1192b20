using cyviRix.FrameworkBO.Interfaces;

namespace FrameworkBO.Util.AttachmentOutput
{
    /// <summary>
    /// Server version of an IAttachmentConverterService, used for converting from one attachment type to another.
    ///     This is the implementation for the Server project
    /// </summary>
    public class ServerAttachmentConverterService : IAttachmentConverterService
    {
        /// <summary>
        /// The factory is handed to every converter, so the Server and Winforms versions differ
        /// only in the factory they supply.
        /// </summary>
        private readonly ITextControlFactory _textControlFactory;

        public ServerAttachmentConverterService(ITextControlFactory textControlFactory)
        {
            _textControlFactory = textControlFactory;
        }

        /// <summary>
        /// Converts a doc/docx byte array to a pdf type byte array.  Reusable by Winforms and Server (they need different implementations of it's dependenceis)
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="origFileNameWithExtension"></param>
        /// <returns></returns>
        public IConvertedAttachment ConvertDocToPdf(byte[] bytes, string origFileNameWithExtension)
        {
            // A new converter is created for each call, so calls share no state apart from the
            // factory.
            var attachmentConverter = new AttachmentConverter(_textControlFactory, bytes, origFileNameWithExtension);
            attachmentConverter.ConvertDocToPdf();
            // The converter itself is returned as the result. It is returned only after the
            // conversion call has finished.
            return attachmentConverter;
        }

        /// <summary>
        /// Converts a rtf byte array to a pdf type byte array.  Reusable by Winforms and Server (they need different implementations of it's dependenceis)
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="origFileNameWithExtension"></param>
        /// <returns></returns>
        public IConvertedAttachment ConvertRtfToPdf(byte[] bytes, string origFileNameWithExtension)
        {
            var attachmentConverter = new AttachmentConverter(_textControlFactory, bytes, origFileNameWithExtension);
            // This is the same pattern as the doc conversion, with only the conversion call
            // differing.
            attachmentConverter.ConvertRtfToPdf();
            return attachmentConverter;
        }

    }
}
