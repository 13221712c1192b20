using System;
using Guid = System.Guid;

namespace cyviRix.FrameworkBO.Services.Attachments.Models;

public class AttachmentCreationData
{
    /// <summary>
    /// Omitted creationTime uses local time; omitted attachmentUid becomes Guid.Empty, which lets
    /// the context assign the key.
    /// </summary>
    public static AttachmentCreationData CreateAttachmentCreationData(Guid attachmentTypeUid, string attachmentContentType, string fullFileName, byte[] content, bool createThumbnail = false,  DateTime? creationTime = null, Guid? attachmentUid = null)
    {
        var attachmentCreationData = new AttachmentCreationData
        {
            AttachmentContentType = attachmentContentType,
            AttachmentTypeUid = attachmentTypeUid,
            ByteContent = content,
            FullFileName = fullFileName,
            CreateThumbnail = createThumbnail,
            CreationTime = creationTime ?? DateTime.Now,
            AttachmentUid = attachmentUid ?? Guid.Empty
        };

        return attachmentCreationData;
    }

    /// <summary>
    /// The portal's form of the factory: an image by its file name and extension (without the period);
    /// the extension also names the content type. Its callers name the arguments; the content comes second so
    /// that no positional call of the factory above can bind here.
    /// </summary>
    public static AttachmentCreationData CreateAttachmentCreationData(Guid attachmentTypeUid, byte[] imageBytes, string filename, string fileExtension)
    {
        return CreateAttachmentCreationData(attachmentTypeUid, fileExtension, filename + "." + fileExtension, imageBytes);
    }

    public Guid AttachmentTypeUid { get; set; }
    public string AttachmentContentType { get; set; }
    public string FullFileName { get; set; }
    /// <summary>
    /// Name is not set by the factory and not read when an attachment is created.
    /// </summary>
    public string Name { get; set; }
    public byte[] ByteContent { get; set; }
    public Guid AttachmentUid { get; set; }
    public bool CreateThumbnail { get; set; }
    public DateTime CreationTime { get; set; } = DateTime.Now;
}
