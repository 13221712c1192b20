/*
 * Downloads the given attachments of one message for a person and returns an
 * IcDownloadAttachmentResult.
 */
using FrameworkBO.Server.InteliChart.Models;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IIcMessageDownloadAttachments
    {
        IcDownloadAttachmentResult Download(ObjectContext objectContext, Guid personUid, string icMessageId, IEnumerable<IcMessageAttachment> attachmentsToDownload);
    }
}
