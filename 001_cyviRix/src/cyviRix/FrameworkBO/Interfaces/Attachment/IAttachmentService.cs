/*
 * Saves an edited attachment and looks up attachment handler options by a Guid extension key; both
 * members take an object context and return CommandResult wrappers.
 */
using AppService.Core.Models.Attachments;
using AppService.Frameworks.Validation;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.Attachment
{
    public interface IAttachmentService
    {
        CommandResult<EditAttachmentDto> SaveAttachment(ObjectContext objectContext,  EditAttachmentDto editAttachmentDto);

        CommandResult<AttachmentHandlerOptionsDto> GetAttachmentHandlerAQN(ObjectContext objectContext, Guid extension);

    }
}
