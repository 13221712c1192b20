using System;

namespace FrameworkBO.Server.AiDocumentLinking.Models
{
    /// <summary>
    /// Three Guid identifiers for an unlinked document; SetUnlinkedDocument copies DocumentId into
    /// the context's AttachmentUid.
    /// </summary>
    public class UnlinkedDocumentsDto
    {
        public Guid DocumentId { get; set; }
        public Guid DocumentLinkingFolderTypeId { get; set; }
        public Guid UnlinkedDocumentId { get; set; }
    }
}
