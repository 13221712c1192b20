/*
 * Deletes a partner statement batch process once it is no longer needed. PerformAction skips the
 * delete when the request has no BatchProcessUid or when DeleteRequired returns false. Otherwise
 * it builds a PRM server context from the repository and asks the batch process service factory to
 * delete the batch, passing this machine's name.
 */
using cyviRix.Framework.Context;
using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.BatchProcessHandlers;
using cyviRix.FrameworkBO.Services.Partner.Statements.Interfaces;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using static System.Environment;


namespace cyviRix.FrameworkBO.Services.Partner.Statements.Actions
{
    [InstanceType(ClassName = "PartnerStatementActionBatchDeleter", InstanceId = "BatchDeleter")]
    public class PartnerStatementActionBatchDeleter : IPartnerStatementAction
    {
        private readonly IPartnerStatementRepository partnerStatementRepository;
        private readonly BatchProcessServiceFactory batchProcessServiceFactory;

        public PartnerStatementActionBatchDeleter(IPartnerStatementRepository partnerStatementRepository,
            BatchProcessServiceFactory batchProcessServiceFactory)
        {
            this.partnerStatementRepository = partnerStatementRepository;
            this.batchProcessServiceFactory = batchProcessServiceFactory;
        }

        public void PerformAction(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            BatchProcessLogger.Current.Info("Partner Statement Batch Deleter - begin");

            // The empty-uid check comes first, so the repository is not queried for a batch that
            // was never created.
            if (statementCreationRequest.BatchProcessUid == Guid.Empty || !DeleteRequired(objectContext, statementCreationRequest.BatchProcessUid))
            {
                BatchProcessLogger.Current.Info("Partner Statement Batch Deleter - delete not required");
                return;
            }

            PRMServerContext prmServerContext = this.partnerStatementRepository.CreatePrmServerContext(objectContext);
            // MachineName comes from the static import of System.Environment. The second uid
            // argument is Guid.Empty.
            batchProcessServiceFactory.DeleteBatchProcess(prmServerContext, statementCreationRequest.BatchProcessUid, Guid.Empty, MachineName);

            BatchProcessLogger.Current.Info("Partner Statement Batch Deleter - done");
        }

        /// <summary>
        /// A delete is required only when the repository does not ask to keep batches after XML
        /// file creation, the batch process can still be found, and its Error is null or empty. A
        /// batch that recorded an error is therefore kept.
        /// </summary>
        private bool DeleteRequired(ObjectContext objectContext, Guid batchProcessUid)
        {
            if (partnerStatementRepository.IsKeepBatchAfterXmlFileCreation())
            {
                return false;
            }

            var batchProcess = partnerStatementRepository.GetBatchProcess(objectContext, batchProcessUid);
            if (batchProcess == null)
            {
                return false;
            }

            return (string.IsNullOrEmpty(batchProcess.Error));
        }
    }
}
