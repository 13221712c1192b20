/*
 * Creates attachments and the RelAttachmentGroup records that link them into a group, all inside a
 * caller's ObjectContext. Group creation data can produce one attachment, a list of attachments,
 * or only the link record. An existing attachment can also be attached to a group by its Guid,
 * without creating a new attachment.
 */
using System;
using System.Collections.Generic;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Services.Attachments.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.Attachments.Interfaces {
    public interface IAttachmentCreationService {
        /// <summary>
        /// Returns a single Attachment built from group creation data, unlike CreateAttachments,
        /// which returns a list.
        /// </summary>
        Attachment CreateAttachment(ObjectContext objectContext, AttachmentGroupCreationData attachmentGroupCreationData);
        /// <summary>
        /// Takes AttachmentCreationData rather than group data and returns the attachment alone,
        /// with no group link.
        /// </summary>
        Attachment CreateAttachmentOnly(ObjectContext objectContext, AttachmentCreationData attachmentCreationData);
        List<Attachment> CreateAttachments(ObjectContext objectContext, AttachmentGroupCreationData attachmentGroupCreationData);
        RelAttachmentGroup CreateRelAttachmentGroupFromCreationData(ObjectContext objectContext, AttachmentGroupCreationData attachmentGroupCreationData);
        /// <summary>
        /// Links the attachment with the given Guid into a group built from the creation data,
        /// without creating another attachment.
        /// </summary>
        RelAttachmentGroup CreateRelAttachmentGroupForExistingAttachment(ObjectContext objectContext, Guid attachmentUid, AttachmentGroupCreationData attachmentGroupCreationData);
    }
}
