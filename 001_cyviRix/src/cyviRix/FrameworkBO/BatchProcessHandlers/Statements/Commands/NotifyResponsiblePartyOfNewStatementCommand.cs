using System;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Repositories.Statements;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.Statements.Commands
{
    /// <summary>
    /// Tells the responsible party that a new statement is available. The uid is a statement batch detail's, or that of
    /// the batch detail that generated it (as statement staging passes it). The sending itself is the sender service's.
    /// </summary>
    public class NotifyResponsiblePartyOfNewStatementCommand : ICommandReceiverWithRequestDataAndResult<Guid>
    {
        private readonly IDBContext dbContext;
        private readonly IStatementNotificationSenderService senderService;

        public NotifyResponsiblePartyOfNewStatementCommand(IDBContext dbContext, IStatementNotificationSenderService senderService, ElectronicStatementRepository electronicStatementRepository)
        {
            this.dbContext = dbContext;
            this.senderService = senderService;
        }

        public ActionResult Execute(Guid statementBatchDetailUid)
        {
            using (ObjectContext objectContext = dbContext.GetObjectContext("NotifyResponsiblePartyOfNewStatementCommand", true))
            {
                BatchProcessDetail batchProcessDetail = new BatchProcessDetailFactory(objectContext).FindObject(statementBatchDetailUid);
                Guid statementUid = batchProcessDetail != null ? batchProcessDetail.Uid : statementBatchDetailUid;
                var status = senderService.SendStatementAvailableNotification(objectContext, statementUid);
                objectContext.SaveChanges();
                return new ActionResult { IsSuccess = status != null && status.IsSuccess };
            }
        }
    }
}
