/*
 * Loads the generated statement data onto the request through the repository. It counts statements
 * with a non-empty Pdf into GeneratedDocumentCount. It then replaces Statements with a list sorted
 * by ResponsiblePartyExternalId using StringLogicalComparer and then by FinancialCenter, and logs
 * the generated and error counts.
 */
using System.Linq;
using FrameworkBO.Server.Partner.Statements.Interfaces;
using cyviRix.Framework.CustomAttributes;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.ServerLogging.BatchProcessLogging;
using Neo.Core;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;

namespace FrameworkBO.Server.Partner.Statements.Actions
{
    [InstanceTypeAttribute(ClassName = "PartnerStatementActionRetrieve", InstanceId = "ResultRetriever")]
    public class PartnerStatementActionRetrieve : IPartnerStatementAction
    {
        private readonly IPartnerStatementRepository partnerStatementRepository;

        public PartnerStatementActionRetrieve(IPartnerStatementRepository partnerStatementRepository)
        {
            this.partnerStatementRepository = partnerStatementRepository;
        }

        public void PerformAction(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            // The requested count is taken before loading, so it reflects the statements the
            // request arrived with.
            BatchProcessLogger.Current.Info($"Partner Statement Retrieve - begin Requested Count: {statementCreationRequest.Statements.Count()}");
      
            partnerStatementRepository.LoadGeneratedStatementData(objectContext, statementCreationRequest);
            
            statementCreationRequest.GeneratedDocumentCount = GeneratedDocumentCount(statementCreationRequest);
            // Statements is replaced by a new sorted list rather than sorted in place.
            statementCreationRequest.Statements = statementCreationRequest.Statements.OrderBy(s => s.ResponsiblePartyExternalId, new StringLogicalComparer()).ThenBy(s => s.FinancialCenter).ToList();

            var errorCount = ErrorCount(statementCreationRequest);
            BatchProcessLogger.Current.Info($"Partner Statement Retrieve - done Generated Count: {statementCreationRequest.GeneratedDocumentCount} ErrorCount: {errorCount}");
        }

        private int GeneratedDocumentCount(PartnerStatementCreationRequest statementCreationRequest)
        {
            // A statement counts as generated only when its Pdf string is neither null nor empty.
            return statementCreationRequest.Statements.Count(statement => string.IsNullOrEmpty(statement.Pdf) == false);
        }

        private int ErrorCount(PartnerStatementCreationRequest statementCreationRequest)
        {
            // Errors are statements whose IsSuccess is false; this count is only logged, not
            // stored on the request.
            return statementCreationRequest.Statements.Count(statement => statement.IsSuccess == false);
        }
    }
}
