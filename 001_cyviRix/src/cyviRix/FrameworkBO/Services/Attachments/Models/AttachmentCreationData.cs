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
