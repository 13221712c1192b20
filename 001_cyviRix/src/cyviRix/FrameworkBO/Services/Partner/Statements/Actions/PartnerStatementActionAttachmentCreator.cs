/*
 * Turns the selected, error-free results of an existing statement batch process into attachments.
 * PerformAction first gathers batch process detail uids through BuildBatchProcessDetailUids. It
 * then passes them, with the request's BatchProcessUid, to CreateAttachmentsSync in one
 * synchronous call. The request object is shared state: it must already carry the BatchProcessUid
 * that the batch creator action writes. A failed call records its result message on the request
 * through SetCreationError.
 */
using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.Services.Partner.Statements.Interfaces;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Partner.Statements.Actions
{
    [InstanceType(ClassName = "PartnerStatementActionAttachmentCreator", InstanceId = "CreateAttachments")]
    public class PartnerStatementActionAttachmentCreator : IPartnerStatementAction
    {
        private readonly IPartnerStatementCreationUtil partnerStatementCreationUtil;
        private readonly IPartnerStatementRepository partnerStatementRepository;
        private readonly FrameworkBO.Interfaces.IStatementBatchActions statementBatchActions;

        public PartnerStatementActionAttachmentCreator(IPartnerStatementCreationUtil partnerStatementCreationUtil,
            IPartnerStatementRepository partnerStatementRepository,
            FrameworkBO.Interfaces.IStatementBatchActions statementBatchActions)
        {
            this.partnerStatementCreationUtil = partnerStatementCreationUtil;
            this.partnerStatementRepository = partnerStatementRepository;
            this.statementBatchActions = statementBatchActions;
        }

        public void PerformAction(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            BatchProcessLogger.Current.Info("Partner Statement CreateAttachments - begin");

            List<Guid> batchProcessDetailUids = BuildBatchProcessDetailUids(objectContext, statementCreationRequest);

            var dbContext = partnerStatementRepository.CreateDbContext(objectContext);

            // The third argument is passed as null. An empty uid list, such as when every result
            // was unselected or had an error, is still sent on.
            var result = this.statementBatchActions.CreateAttachmentsSync(statementCreationRequest.BatchProcessUid, batchProcessDetailUids, null);

            // On failure the method returns early, so the "done" log line is written only after a
            // successful call.
            if (!result.IsSuccess)
            {
                partnerStatementCreationUtil.SetCreationError(statementCreationRequest, result.ResultMessage);
                return;
            }

            BatchProcessLogger.Current.Info("Partner Statement CreateAttachments - done");
        }

        /// <summary>
        /// Keeps a result only when it is Selected and its Error is null or empty. For example,
        /// three results where one is unselected and one carries an error text yield one uid. The
        /// list follows the order in which the repository returns the results.
        /// </summary>
        private List<Guid> BuildBatchProcessDetailUids(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            var batchProcessStatementResults = partnerStatementRepository.GetBatchProcessStatementResults(objectContext, statementCreationRequest.BatchProcessUid);

            var result = new List<Guid>();
            foreach (var statementResult in batchProcessStatementResults)
            {
                if (statementResult.Selected && string.IsNullOrEmpty(statementResult.Error))
                {
                    result.Add(statementResult.BatchProcessDetailUid);
                }
            }

            return result;
        }
    }
}
