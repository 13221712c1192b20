/*
 * Marks a partner statement batch process as completed through the repository, but only for a
 * request that is flagged successful and carries a non-empty batch process uid.
 */
using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.Services.Partner.Statements.Interfaces;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.Partner.Statements.Actions
{
    [InstanceType(ClassName = "PartnerStatementActionCompleter", InstanceId = "Completer")]
    public class PartnerStatementActionCompleter : IPartnerStatementAction
    {
        private readonly IPartnerStatementRepository partnerStatementRepository;

        public PartnerStatementActionCompleter(PartnerStatementRepository partnerStatementRepository)
        {
            this.partnerStatementRepository = partnerStatementRepository;
        }

        public void PerformAction(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            BatchProcessLogger.Current.Info("Partner Statement Complete - begin");

            // When either check fails, the method returns before the "done" log line, so only
            // "begin" is logged for a skipped request.
            if (!statementCreationRequest.IsSuccess || statementCreationRequest.BatchProcessUid == System.Guid.Empty)
            {
                return;
            }

            partnerStatementRepository.SetBatchProcessCompleted(objectContext, statementCreationRequest);

            BatchProcessLogger.Current.Info("Partner Statement Complete - done");
        }
    }
}
