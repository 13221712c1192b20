/*
 * Chooses for each attachment whether the PDF path or the text control path formats it, and builds
 * the matching formatter. Create and CreateAsync share UsePdfHandler for that choice. The PDF path
 * wraps the bytes with an IPdfUtil from the PDF factory; the other path loads bytes or text into a
 * new control from the text control factory. The last AttachmentOutputFormatting argument is false
 * for a control the caller supplies and true for one this factory created, and the third tells
 * whether the content was loaded in a binary format.
 */
using System.Collections.Specialized;
using System.Threading.Tasks;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.PDFAttachment;
using cyviRix.FrameworkBO.Interfaces.Util.AttachmentOutput;
using FrameworkBO.FormattingTemplates;
using TXTextControl;

namespace FrameworkBO.Util.AttachmentOutput
{
    /// <summary>
    /// Builds the formatter that adds disclosure headers and footers: PDFs go to the PDF formatter, everything else
    /// is loaded into a text control of the given factory.
    /// </summary>
    public class AttachmentFormatterFactory : IAttachmentFormatterFactory
    {
        private readonly IPdfUtilFactory _pdfUtilFactory;
        private readonly ITextControlFactory _textControlFactory;

        public AttachmentFormatterFactory(IPdfUtilFactory pdfUtilFactory, ITextControlFactory textControlFactory)
        {
            _pdfUtilFactory = pdfUtilFactory;
            _textControlFactory = textControlFactory;
        }

        /// <summary>
        /// A PDF that stays a PDF (no end type, or a PDF end type) is handled as a PDF.
        /// </summary>
        public bool UsePdfHandler(BinaryStreamType startStreamType, BinaryStreamType? endStreamType)
        {
            // Example: AdobePDFA with a null end type gives true, and AdobePDF with any end type
            // other than the two PDF types gives false, so that attachment is formatted through a
            // text control. A non-PDF start always gives false.
            bool startPdf = startStreamType == BinaryStreamType.AdobePDF || startStreamType == BinaryStreamType.AdobePDFA;
            return startPdf && (endStreamType == null || endStreamType == BinaryStreamType.AdobePDF || endStreamType == BinaryStreamType.AdobePDFA);
        }

        public async Task<IAttachmentOutputFormatter> CreateAsync(NameValueCollection headerAndFooterData, byte[] attachmentContent, BinaryStreamType startStreamType, BinaryStreamType? endStreamType)
        {
            // The end type only decides this branch; the non-PDF path below loads by
            // startStreamType and is not given the end type.
            if (UsePdfHandler(startStreamType, endStreamType))
            {
                // Only the PDF path awaits anything; the text control path runs synchronously
                // inside this async method.
                return await CreateForPdfAsync(headerAndFooterData, attachmentContent);
            }
            return CreateForNonPdf(headerAndFooterData, attachmentContent, startStreamType);
        }

        public IAttachmentOutputFormatter Create(NameValueCollection headerAndFooterData, byte[] attachmentContent, BinaryStreamType startStreamType, BinaryStreamType? endStreamType)
        {
            if (UsePdfHandler(startStreamType, endStreamType))
            {
                return CreateForPdf(headerAndFooterData, attachmentContent);
            }
            return CreateForNonPdf(headerAndFooterData, attachmentContent, startStreamType);
        }

        public async Task<AttachmentOutputFormatting_PDF> CreateForPdfAsync(NameValueCollection headerAndFooterData, byte[] attachmentContent)
        {
            // The async path gets its IPdfUtil from the factory's async creation; CreateForPdf
            // below uses the synchronous Create.
            IPdfUtil pdfUtil = await _pdfUtilFactory.CreateAsync();
            return new AttachmentOutputFormatting_PDF(headerAndFooterData, pdfUtil, attachmentContent);
        }

        public AttachmentOutputFormatting_PDF CreateForPdf(NameValueCollection headerAndFooterData, byte[] attachmentContent)
        {
            return new AttachmentOutputFormatting_PDF(headerAndFooterData, _pdfUtilFactory.Create(), attachmentContent);
        }

        public AttachmentOutputFormatting CreateForNonPdf(NameValueCollection headerAndFooterData, ITextControl textControl, bool binaryStreamType)
        {
            // Passes the caller's control and binary flag through unchanged to the static builder.
            return _CreateForNonPdf(headerAndFooterData, textControl, binaryStreamType);
        }

        /// <summary>
        /// The formatter over a control the caller keeps (and disposes): no factory is needed for it.
        /// </summary>
        public static AttachmentOutputFormatting _CreateForNonPdf(NameValueCollection headerAndFooterData, ITextControl textControl, bool binaryStreamType)
        {
            return new AttachmentOutputFormatting(headerAndFooterData, textControl, binaryStreamType, false);
        }

        public AttachmentOutputFormatting CreateForNonPdf(NameValueCollection headerAndFooterData, byte[] attachmentContent, StringStreamType stringStreamType, BinaryStreamType? endStreamType = null)
        {
            // The bytes are turned into a string with EncodingUtil.BytesToString first, so
            // stringStreamType has to describe a text format.
            return CreateForNonPdf(headerAndFooterData, EncodingUtil.BytesToString(attachmentContent), stringStreamType, endStreamType);
        }

        public AttachmentOutputFormatting CreateForNonPdf(NameValueCollection headerAndFooterData, string buffer, StringStreamType stringStreamType, BinaryStreamType? endStreamType = null)
        {
            // A new control on every call; the formatter gets false for the binary flag because
            // the content was loaded as a string, and true for the last argument because this
            // factory made the control.
            ITextControl textControl = _textControlFactory.Create();
            textControl.Load(buffer, stringStreamType);
            return new AttachmentOutputFormatting(headerAndFooterData, textControl, false, true);
        }

        /// <summary>
        /// Reached from both Create and CreateAsync for any non-PDF choice.
        /// </summary>
        private AttachmentOutputFormatting CreateForNonPdf(NameValueCollection headerAndFooterData, byte[] attachmentContent, BinaryStreamType streamType)
        {
            ITextControl textControl = _textControlFactory.Create();
            // Loaded in the binary start format, hence true for the binary flag.
            textControl.Load(attachmentContent, streamType);
            return new AttachmentOutputFormatting(headerAndFooterData, textControl, true, true);
        }
    }
}
