/*
 * Sends documents using prepared SendDocumentSendData, either a single sendable attachment or a
 * set of attachment groups given by ID.
 */
using AppService.Frameworks.Validation;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.SendDocuments
{
    using cyviRix.FrameworkBO.Services.SendDocuments.Models;

    public interface ISendDocumentService
    {
        CommandResult SendAttachment(ObjectContext objectContext,
            SendDocumentSendableAttachment sendableAttachment, SendDocumentSendData sendData);

        /// <summary>
        /// Returns a non-generic CommandResult, which carries no payload value.
        /// </summary>
        CommandResult SendByRelAttachmentGroup(ObjectContext objectContext, IEnumerable<Guid> relAttachmentGroupUids, SendDocumentSendData sendData);
    }
}
