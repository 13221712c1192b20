/*
 * Exposes an attachment's raw bytes together with its file name and its extension.
 */
namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IDisclosableAttachmentOutput
    {
        byte[] AttachmentBytes { get; }
        string FileNameWithExtension { get; }
        string FileExtension { get; }
    }
}
