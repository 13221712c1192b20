/*
 * Marks the request's batch process as completed through the repository. It does so only when
 * earlier steps left the request successful with a non-empty BatchProcessUid. Otherwise it returns
 * right after the begin log line without touching the batch, so no done line is logged.
 */
using System;
using FrameworkBO.Server.Partner.Statements.Interfaces;
using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.ServerLogging.BatchProcessLogging;
using Neo.Core;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;

namespace FrameworkBO.Server.Partner.Statements.Actions
{
    [InstanceTypeAttribute(ClassName = "PartnerStatementActionCompleter", InstanceId = "Completer")]
    public class PartnerStatementActionCompleter : IPartnerStatementAction
    {
        private readonly IPartnerStatementRepository partnerStatementRepository;

        public PartnerStatementActionCompleter(PartnerStatementRepository partnerStatementRepository)
        {
            this.partnerStatementRepository = partnerStatementRepository;
        }

        public void PerformAction(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            BatchProcessLogger.Current.Info($"Partner Statement Complete - begin");

            // Either condition on its own is enough to skip completion.
            if (statementCreationRequest.IsSuccess == false || statementCreationRequest.BatchProcessUid == Guid.Empty)
            {
                return;
            }

            partnerStatementRepository.SetBatchProcessCompleted(objectContext, statementCreationRequest);

            BatchProcessLogger.Current.Info($"Partner Statement Complete - done");
        }
    }
}
