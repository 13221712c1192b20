/*
 * Creates a statement batch for an integration partner and completes it synchronously in one
 * object context. Completion runs three dispatcher actions in order: create attachments, retrieve
 * statement data from the batch process, and mark the batch completed. Each action reports failure
 * by clearing IsSuccess on the shared request, and the first failure stops the chain. Unlike the
 * XML-file path, all of this work finishes before the request is returned.
 */
namespace cyviRix.FrameworkBO.Services.Partner.Statements
{
    using Actions;
    using global::FrameworkBO.MobileNeo;
    using cyviRix.FrameworkBO.Services.Partner.Statements.Interfaces;
    using cyviRix.FrameworkBO.Services.Partner.Statements.Models;
    using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
    using Neo.Core;
    using System;
    using System.Collections.Generic;

    public class PartnerStatementCreateStatementsForPartner : IPartnerStatementCreateStatementsForPartner
    {
        private readonly IDBContextProvider dBContextProvider;
        private readonly IPartnerStatementCreator partnerStatementCreator;
        private readonly IPartnerStatementActionDispatcher partnerStatementActionDispatcher;

        public PartnerStatementCreateStatementsForPartner(
            IDBContextProvider dBContextProvider,
            IPartnerStatementCreator partnerStatementCreator,
            IPartnerStatementActionDispatcher partnerStatementActionDispatcher)
        {
            this.dBContextProvider = dBContextProvider;
            this.partnerStatementCreator = partnerStatementCreator;
            this.partnerStatementActionDispatcher = partnerStatementActionDispatcher;
        }

        public PartnerStatementCreationRequest CreateStatements(
            IEnumerable<string> responsiblePartyExternalIds, Guid integrationPartnerUid)
        {
            // A single context serves both batch creation and completion, and it is disposed when
            // the method returns.
            using (var objectContext = this.dBContextProvider.GetDefaultObjectContext("PartnerStatementService.CreateStatement"))
            {
                Log4NetBatchProcessLogger.CreateWithLoggingLevel(objectContext, "BatchProcessLogging");
                // The request starts as successful, so only a later step can mark it failed.
                var request = new PartnerStatementCreationRequest
                {
                    IsSuccess = true,
                    IntegrationPartnerUid = integrationPartnerUid
                };

                this.partnerStatementCreator.CreateBatchFromExternalIds(objectContext, request, responsiblePartyExternalIds);
                // A failed creation returns right away, so no completion action ever runs against
                // a batch that was not created.
                if (!request.IsSuccess)
                {
                    return request;
                }

                this.CompleteBatch(objectContext, request);
                return request;
            }
        }

        /// <summary>
        /// This method is public, so a caller can pass in its own context and request. It works on
        /// whatever BatchProcessUid the request already carries.
        /// </summary>
        public void CompleteBatch(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            BatchProcessLogger.Current.Info($"Partner Statement CompleteBatch BEGIN BatchProcessUid: {statementCreationRequest.BatchProcessUid}");
            try
            {  
                CreateAttachments(objectContext, statementCreationRequest);
                // IsSuccess is checked after each action because an action signals failure only
                // through the request, not through a return value.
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
                // The finally block logs the outcome even when an action throws, and the exception
                // still propagates afterwards.
                BatchProcessLogger.Current.Info($"Partner Statement CompleteBatch DONE IsSuccess: {statementCreationRequest.IsSuccess} Error: {statementCreationRequest.Error}");
            }
        }

        private void CreateAttachments(
            ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            this.partnerStatementActionDispatcher.Perform(
                PartnerStatementActions.CreateAttachments, objectContext, statementCreationRequest);
        }

        private void RetrieveStatementDataFromBatchProcess(
            ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            this.partnerStatementActionDispatcher.Perform(
                PartnerStatementActions.ResultRetriever, objectContext, statementCreationRequest);
        }

        private void MarkBatchProcessAsCompleted(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            partnerStatementActionDispatcher.Perform(
                PartnerStatementActions.Completer, objectContext, statementCreationRequest);
        }
    }
}
