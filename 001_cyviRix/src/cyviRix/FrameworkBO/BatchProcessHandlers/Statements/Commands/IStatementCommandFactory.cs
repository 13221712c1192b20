/*
 * Contract for building the command that creates statement attachments for a staging request,
 * given a database context and a cancellation token.
 */
using ApplicationServer.Interfaces;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Services.BatchProcessing.Models;
using System.Threading;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.Statements.Commands
{
    public interface IStatementCommandFactory
    {
        ICommandWithActionResult CreateCreateAttachmentCommand(IDBContext dbContext, CancellationToken ct, BatchProcessStagingRequest batchProcessStagingRequest);
    }
}
