/*
 * Read-only conversion result holding the output bytes and the file name.
 */
namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IConvertedAttachment
    {
        byte[] AttachmentBytes { get; }
        string FileNameWithExtension { get; }
    }
}
