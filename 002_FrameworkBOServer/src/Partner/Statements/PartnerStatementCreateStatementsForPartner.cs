/*
 * Runs the whole partner statement job for a list of responsible party external ids inside one
 * object context. The creator builds the batch, then the dispatcher runs the attachment, result
 * retrieval and completion actions in that order. Every step reads and writes one
 * PartnerStatementCreationRequest, whose IsSuccess flag starts true and is checked after each
 * step, so the first failure stops the chain. The request is returned in every outcome, so the
 * caller reads success, error text and BatchProcessUid from it.
 */
using System;
using System.Collections.Generic;
using FrameworkBO.Server.Partner.Statements.Actions;
using FrameworkBO.Server.Partner.Statements.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.BatchProcessLogging;
using Neo.Core;
using ObjectContext = Neo.Core.ObjectContext;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;

namespace FrameworkBO.Server.Partner.Statements
{
    public class PartnerStatementCreateStatementsForPartner : IPartnerStatementCreateStatementsForPartner
    {
        private readonly IAppServerDbContext appServerDbContext;
        private readonly IPartnerStatementCreator partnerStatementCreator;
        private readonly IPartnerStatementActionDispatcher partnerStatementActionDispatcher;

        public PartnerStatementCreateStatementsForPartner(IAppServerDbContext appServerDbContext, IPartnerStatementCreator partnerStatementCreator,
            IPartnerStatementActionDispatcher partnerStatementActionDispatcher)
        {
            this.appServerDbContext = appServerDbContext;
            this.partnerStatementCreator = partnerStatementCreator;
            this.partnerStatementActionDispatcher = partnerStatementActionDispatcher;
        }

        public PartnerStatementCreationRequest CreateStatements(IEnumerable<string> responsiblePartyExternalIds, Guid integrationPartnerUid)
        {
            // The context is disposed when this block ends, so every step, including
            // CompleteBatch, must run before the return inside it.
            using (var objectContext = appServerDbContext.GetDefaultObjectContext("PartnerStatementService.CreateStatement"))
            {
                // Set up with this context before the creator and CompleteBatch write through
                // BatchProcessLogger.Current.
                Log4NetBatchProcessLogger.CreateWithLoggingLevel(objectContext, "BatchProcessLogging");

                var statementCreationRequest = new PartnerStatementCreationRequest
                {
                    IsSuccess = true, IntegrationPartnerUid = integrationPartnerUid
                };

                // The creator may set IsSuccess to false and fill Error, for example when no
                // external ids are given or too many are; in that case no attachments are made.
                partnerStatementCreator.CreateBatchFromExternalIds(objectContext, statementCreationRequest, responsiblePartyExternalIds);

                if (!statementCreationRequest.IsSuccess)
                {
                    return statementCreationRequest;
                }

                CompleteBatch(objectContext, statementCreationRequest);

                return statementCreationRequest;
            }
        }

        /// <summary>
        /// Public so it can also be called with an existing context and request. The three actions
        /// run in a fixed order, and each later one is skipped once IsSuccess is false.
        /// </summary>
        public void CompleteBatch(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            BatchProcessLogger.Current.Info($"Partner Statement CompleteBatch BEGIN BatchProcessUid: {statementCreationRequest.BatchProcessUid}");
            try
            {
                CreateAttachments(objectContext, statementCreationRequest);

                if (!statementCreationRequest.IsSuccess)
                {
                    return;
                }

                RetrieveStatementDataFromBatchProcess(objectContext, statementCreationRequest);

                if (!statementCreationRequest.IsSuccess)
                {
                    return;
                }

                MarkBatchProcessAsCompleted(objectContext, statementCreationRequest);
            }
            finally
            {
                // Runs on early return and also when an action throws, so the log always gets a
                // DONE line with the final IsSuccess and Error.
                BatchProcessLogger.Current.Info($"Partner Statement CompleteBatch DONE IsSuccess: {statementCreationRequest.IsSuccess} Error: {statementCreationRequest.Error}");
            }
        }

        private void CreateAttachments(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            // Each private step is a thin wrapper that names one PartnerStatementActions value for
            // the dispatcher.
            partnerStatementActionDispatcher.Perform(PartnerStatementActions.CreateAttachments, objectContext, statementCreationRequest);
        }

        private void RetrieveStatementDataFromBatchProcess(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            partnerStatementActionDispatcher.Perform(PartnerStatementActions.ResultRetriever, objectContext, statementCreationRequest);
        }

        private void MarkBatchProcessAsCompleted(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            partnerStatementActionDispatcher.Perform(PartnerStatementActions.Completer, objectContext, statementCreationRequest);
        }
    }
}
