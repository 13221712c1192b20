/*
 * Collects the statement rows behind a set of batch details and groups them by statement batch. It
 * calls GenerateEStatementHL7Message once per group with that group's statement uids and the
 * partner message uid. All changes are written by one SaveChanges after the last group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Repositories.Statements;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.Statements.Commands
{
    /// <summary>
    /// Sends the statements of the listed batch details (all selected details of the batch when none are listed) to the
    /// electronic statement partner: one queued HL7 message per statement batch.
    /// </summary>
    public class SubmitStatementsToElectronicPayerCommand : ICommandReceiverWithRequestDataAndResult<SubmitStatementsToElectronicPayerCommandDto>
    {
        private readonly IDBContext dbContext;
        private readonly ElectronicStatementRepository electronicStatementRepository;

        public SubmitStatementsToElectronicPayerCommand(IDBContext dbContext, ElectronicStatementRepository electronicStatementRepository)
        {
            this.dbContext = dbContext;
            this.electronicStatementRepository = electronicStatementRepository;
        }

        public ActionResult Execute(SubmitStatementsToElectronicPayerCommandDto request)
        {
            using (ObjectContext objectContext = dbContext.GetObjectContext("SubmitStatementsToElectronicPayerCommand", true))
            {
                var detailFactory = new BatchProcessDetailFactory(objectContext);
                // Listed uids are used whether or not their detail is Selected, and unknown ones
                // are skipped. A null or empty list falls back to the batch's selected details. A
                // uid listed twice is looked up twice, so its statement is counted twice and
                // passed twice.
                IEnumerable<BatchProcessDetail> details = request.BatchProcessDetailUids != null && request.BatchProcessDetailUids.Count > 0
                    ? request.BatchProcessDetailUids.Select(uid => detailFactory.FindObject(uid)).Where(d => d != null)
                    : detailFactory.Find("BatchProcessUid = {0}", request.BatchProcessUid).Where(d => d.Selected);
                var statementFactory = new StatementBatchDetailFactory(objectContext);
                // The lazy query above runs here, and details without a statement row are dropped.
                var statements = details.Select(d => statementFactory.FindObject(d.Uid)).Where(s => s != null).ToList();
                if (statements.Count == 0)
                {
                    return new ActionResult { ResultMessage = "No statements to submit." };
                }
                // For example, five statements spread over two statement batches give two
                // repository calls and the message "5 statements submitted."
                foreach (var batch in statements.GroupBy(s => s.StatementBatchUid))
                {
                    electronicStatementRepository.GenerateEStatementHL7Message(objectContext, batch.Key, batch.Select(s => s.StatementBatchDetailUid).ToList(), request.PartnerHl7PartnerMessageUid);
                }
                // Nothing is saved until every group has been generated, so an exception in any
                // call leaves this method's changes unsaved.
                objectContext.SaveChanges();
                return new ActionResult { IsSuccess = true, ResultMessage = statements.Count + " statements submitted." };
            }
        }
    }
}
