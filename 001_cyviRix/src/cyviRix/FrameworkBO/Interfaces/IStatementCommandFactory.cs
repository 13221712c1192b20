/*
 * Creates the command that builds attachments for a staging request, bound to a database context
 * and a cancellation token that lets the work be cancelled.
 */
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Services.BatchProcessing.Models;
using System.Threading;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IStatementCommandFactory
    {
        ICommandWithActionResult CreateCreateAttachmentCommand(IDBContext dbContext, CancellationToken ct, BatchProcessStagingRequest batchProcessStagingRequest);
    }
}
