/*
 * Builds a SendDocumentSendableAttachment from an attachment ID and setup data, the input that
 * ISendDocumentService.SendAttachment takes.
 */
using AppService.Frameworks.Validation;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.SendDocuments
{
    using cyviRix.FrameworkBO.Services.SendDocuments.Models;

    public interface ISendableAttachmentCreator
    {
        CommandResult<SendDocumentSendableAttachment> Create(ObjectContext objectContext, Guid attachmentUid,
            SendDocumentSetupData setupData);
    }
}
