/*
 * Creates a statement batch from responsible-party external ids, then finishes the work on a
 * background task. That task generates the XML for each detail row, marks the batch completed,
 * sends the XML through the HL7 partner, and always runs the batch deleter at the end. Setup fails
 * early, before any batch is created, when that HL7 partner is not enabled. Each later step is a
 * dispatcher action that reads and updates the same request object. The caller gets that request
 * back while the background task may still be changing it.
 */
namespace cyviRix.FrameworkBO.Services.Partner.Statements
{
    using Actions;
    using global::FrameworkBO.MobileNeo;
    using cyviRix.FrameworkBO.Services.Partner.Statements.Interfaces;
    using cyviRix.FrameworkBO.Services.Partner.Statements.Models;
    using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
    using cyviRix.Prm.BusinessObject;
    using Neo.Core;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public class PartnerStatementCreateStatementXmlFile : IPartnerStatementCreateStatementXmlFile
    {
        private readonly IDBContextProvider dBContextProvider;
        private readonly IPartnerStatementActionDispatcher partnerStatementActionDispatcher;
        private readonly IPartnerStatementCreator partnerStatementCreator;
        private readonly IPartnerStatementRepository partnerStatementRepository;
        
        public PartnerStatementCreateStatementXmlFile(
            IDBContextProvider dBContextProvider,
            IPartnerStatementActionDispatcher partnerStatementActionDispatcher,
            IPartnerStatementCreator partnerStatementCreator,
            IPartnerStatementRepository partnerStatementRepository)
        {
            this.dBContextProvider = dBContextProvider;
            this.partnerStatementActionDispatcher = partnerStatementActionDispatcher;
            this.partnerStatementCreator = partnerStatementCreator;
            this.partnerStatementRepository = partnerStatementRepository;
        }

        /// <summary>
        /// The method returns as soon as the batch is created. Generation, completion and sending
        /// happen later, so the returned IsSuccess describes only setup and batch creation at the
        /// moment of return.
        /// </summary>
        public PartnerStatementCreationRequest CreateStatementXmlFile(
            IEnumerable<string> responsiblePartyExternalIds, Guid integrationPartnerUid)
        {
            using (var objectContext = this.dBContextProvider.GetDefaultObjectContext("PartnerStatementService.CreateStatementXmlFile"))
            {
                Log4NetBatchProcessLogger.CreateWithLoggingLevel(objectContext, "BatchProcessLogging");

                var statementCreationRequest = this.SetupCreationRequest(objectContext, integrationPartnerUid);
                if (!statementCreationRequest.IsSuccess)
                {
                    return statementCreationRequest;
                }

                this.partnerStatementCreator.CreateBatchFromExternalIds(objectContext, statementCreationRequest, responsiblePartyExternalIds);

                // The background task opens its own object context because this one is disposed
                // when the using block ends, which can happen before the task runs.
                Task.Run(() => this.GenerateXmlAndSendXmlViaHl7Partner(statementCreationRequest));

                return statementCreationRequest;
            }
        }

        /// <summary>
        /// These fixed XML parameters skip PDF generation, delete the batch on completion, archive
        /// on creation, disable auto-start of details, and target the HL7 partner uid taken from
        /// SystemGuid.
        /// </summary>
        private PartnerStatementCreationRequest SetupCreationRequest(
            ObjectContext objectContext, Guid integrationPartnerUid)
        {
            var request = new PartnerStatementCreationRequest
            {
                IsSuccess = true,
                XmlFileCreation = new PartnerStatementCreationRequest.XmlFileCreationParameters
                {
                    SkipPdfGeneration = true,
                    DeleteBatchOnCompletion = true,
                    ArchiveOnCreation = true,
                    DisableAutoStartDetail = true,
                    Hl7PartnerUid = SystemGuid.MillenniaElectronicStatementsHL7PartnerUid
                },
                IntegrationPartnerUid = integrationPartnerUid
            };

            // A disabled partner marks the request as failed with an error, and
            // CreateStatementXmlFile returns it without creating a batch.
            if (!partnerStatementRepository.IsHL7PartnerEnabled(
                objectContext, request.XmlFileCreation.Hl7PartnerUid))
            {
                request.IsSuccess = false;
                request.Error = "Unable to generate Statement XML - HL7 Partner is not enabled";
            }

            return request;
        }

        private void GenerateXmlAndSendXmlViaHl7Partner(PartnerStatementCreationRequest statementCreationRequest)
        {
            using (var objectContext = this.dBContextProvider.GetDefaultObjectContext("PartnerStatementService.CreateStatementXmlFile"))
            {
                try
                {
                    // If generation fails, completion and sending are skipped, but the finally
                    // block below still runs.
                    this.GenerateXmDocumentForEachBatchProcessDetailRow(objectContext, statementCreationRequest);
                    if (!statementCreationRequest.IsSuccess)
                    {
                        return;
                    }

                    this.MarkBatchProcessAsCompleted(objectContext, statementCreationRequest);

                    this.SendXmlToPartner(objectContext, statementCreationRequest);
                }
                finally
                {
                    // Runs on success, on a failed generation step, and when an earlier action
                    // throws. Whether anything is actually deleted is left to the BatchDeleter
                    // action and the request it receives.
                    this.DeleteBatchProcessIfRequired(objectContext, statementCreationRequest);
                }
            }
        }

        private void GenerateXmDocumentForEachBatchProcessDetailRow(
            ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            this.partnerStatementActionDispatcher.Perform(
                PartnerStatementActions.GenerateDetails, objectContext, statementCreationRequest);
        }

        private void MarkBatchProcessAsCompleted(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            partnerStatementActionDispatcher.Perform(
                PartnerStatementActions.Completer, objectContext, statementCreationRequest);
        }

        private void SendXmlToPartner(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            partnerStatementActionDispatcher.Perform(
                PartnerStatementActions.SendToPartner, objectContext, statementCreationRequest);
        }

        private void DeleteBatchProcessIfRequired(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            this.partnerStatementActionDispatcher.Perform(
                PartnerStatementActions.BatchDeleter, objectContext, statementCreationRequest);
        }
    }
}
