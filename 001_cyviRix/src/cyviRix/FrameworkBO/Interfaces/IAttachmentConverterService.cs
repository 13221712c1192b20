/*
 * Declares DOC and RTF to PDF conversion from bytes plus the original file name.
 */
namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IAttachmentConverterService
    {
        IConvertedAttachment ConvertDocToPdf(byte[] bytes, string origFileNameWithExtension);
        IConvertedAttachment ConvertRtfToPdf(byte[] bytes, string origFileNameWithExtension);
    }
}
