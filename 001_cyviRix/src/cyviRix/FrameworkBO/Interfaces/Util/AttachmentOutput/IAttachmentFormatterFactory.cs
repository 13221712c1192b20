/*
 * Declares how attachment output formatters are built from a NameValueCollection of header and
 * footer data plus the content. Separate builders return a concrete PDF formatter or a non-PDF
 * one. Create and CreateAsync return the general IAttachmentOutputFormatter from a start stream
 * type and an optional end stream type. UsePdfHandler answers a yes or no question from those same
 * two stream types.
 */
using System.Collections.Specialized;
using System.Threading.Tasks;
using FrameworkBO.Util.AttachmentOutput;
using TXTextControl;

namespace cyviRix.FrameworkBO.Interfaces.Util.AttachmentOutput
{
    public interface IAttachmentFormatterFactory
    {
        bool UsePdfHandler(BinaryStreamType startStreamType, BinaryStreamType? endStreamType);

        Task<IAttachmentOutputFormatter> CreateAsync(
            NameValueCollection headerAndFooterData,
            byte[] attachmentContent,
            BinaryStreamType startStreamType,
            BinaryStreamType? endStreamType);

        IAttachmentOutputFormatter Create(
            NameValueCollection headerAndFooterData,
            byte[] attachmentContent,
            BinaryStreamType startStreamType,
            BinaryStreamType? endStreamType);

        Task<AttachmentOutputFormatting_PDF> CreateForPdfAsync(NameValueCollection headerAndFooterData, byte[] attachmentContent);

        AttachmentOutputFormatting_PDF CreateForPdf(NameValueCollection headerAndFooterData, byte[] attachmentContent);

        /// <summary>
        /// The non-PDF overloads accept the content as an existing text control, as raw bytes with
        /// a string stream type, or as a string buffer with a string stream type.
        /// </summary>
        AttachmentOutputFormatting CreateForNonPdf(NameValueCollection headerAndFooterData, global::FrameworkBO.FormattingTemplates.ITextControl textControl, bool binaryStreamType);

        AttachmentOutputFormatting CreateForNonPdf(NameValueCollection headerAndFooterData, byte[] attachmentContent, StringStreamType stringStreamType, BinaryStreamType? endStreamType = null);

        AttachmentOutputFormatting CreateForNonPdf(NameValueCollection headerAndFooterData, string buffer, StringStreamType stringStreamType, BinaryStreamType? endStreamType = null);
    }
}
