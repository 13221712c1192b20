/*
 * Builds statement commands for batch processing by pairing a newly constructed receiver object
 * with the request data it will act on, wrapped in a CommandWithRequestDataAndResult and returned
 * as ICommandWithActionResult. Every factory call makes its own receiver, so no receiver state is
 * shared between commands.
 */
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Statements;
using cyviRix.FrameworkBO.Services.BatchProcessing.Interfaces;
using cyviRix.FrameworkBO.Services.BatchProcessing.Models;
using cyviRix.Framework.Util;
using System;
using System.Collections.Generic;
using System.Threading;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.Statements.Commands {
    public class StatementCommandFactory : IStatementCommandFactory {
        /// <summary>
        /// Only this command gets the cancellation token; the other two receivers are built without
        /// one.
        /// </summary>
        public ICommandWithActionResult CreateCreateAttachmentCommand(IDBContext dbContext, CancellationToken ct, BatchProcessStagingRequest batchProcessStagingRequest) {
            var receiverInstance = new CreateAttachmentCommand(dbContext, ct);
            var command = new CommandWithRequestDataAndResult<BatchProcessStagingRequest>(receiverInstance, batchProcessStagingRequest);
            return command;
        }

        /// <summary>
        /// The request data here is just the batch detail Guid, so the receiver looks up the rest
        /// through the repository.
        /// </summary>
        public ICommandWithActionResult CreateNotifyResponsiblePartyOfNewStatementCommand(IDBContext dbContext, Guid statementBatchDetailUid, IStatementNotificationSenderService senderService) {
            // Each call creates its own ElectronicStatementRepository rather than sharing one
            // across commands.
            var receiverInstance = new NotifyResponsiblePartyOfNewStatementCommand(dbContext, senderService, new ElectronicStatementRepository());
            var command = new CommandWithRequestDataAndResult<Guid>(receiverInstance, statementBatchDetailUid);
            return command;
        }

        public ICommandWithActionResult CreateSubmitStatementsToElectronicPayerCommand(IDBContext dbContext, SubmitStatementsToElectronicPayerCommandDto submitStatementsToElectronicPayerCommandDto) {
            var receiverInstance = new SubmitStatementsToElectronicPayerCommand(dbContext, new ElectronicStatementRepository());
            var command = new CommandWithRequestDataAndResult<SubmitStatementsToElectronicPayerCommandDto>(receiverInstance, submitStatementsToElectronicPayerCommandDto);
            return command;
        }
    }

    /// <summary>
    /// Carries the inputs for the electronic-payer submission command as one request object, since
    /// the command wrapper holds a single request value.
    /// </summary>
    public class SubmitStatementsToElectronicPayerCommandDto {
        public Guid BatchProcessUid { get; set; }
        public ICollection<Guid> BatchProcessDetailUids { get; set; }
        public bool IncludePortalOnlyRequested { get; set; }
        public bool OverideIncludePortalOnlyInSubmit { get; set; }
        public Guid PartnerHl7PartnerMessageUid { get; set; }
    }
}
