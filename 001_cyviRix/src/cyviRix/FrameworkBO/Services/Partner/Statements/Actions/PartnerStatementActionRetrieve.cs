/*
 * Loads the generated results for a partner statement request, counts how many statements received
 * a PDF, sorts the statements, and logs the requested, generated and failed counts before and
 * after.
 */
using System.Linq;
using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.Services.Partner.Statements.Interfaces;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.Partner.Statements.Actions
{
    [InstanceType(InstanceId = "ResultRetriever", ClassName = "PartnerStatementActionRetrieve")]
    public class PartnerStatementActionRetrieve : IPartnerStatementAction
    {
        private readonly IPartnerStatementRepository partnerStatementRepository;

        public PartnerStatementActionRetrieve(IPartnerStatementRepository partnerStatementRepository)
        {
            this.partnerStatementRepository = partnerStatementRepository;
        }

        public void PerformAction(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
        {
            BatchProcessLogger.Current.Info(string.Format("Partner Statement Retrieve - begin Requested Count: {0}", statementCreationRequest.Statements.Count()));

            // Fills the request's statements from stored generation output; the counts below
            // depend on this running first.
            partnerStatementRepository.LoadGeneratedStatementData(objectContext, statementCreationRequest);
            // A statement counts as generated when its Pdf string is neither null nor empty. For
            // example, three statements where one has an empty Pdf give 2.
            statementCreationRequest.GeneratedDocumentCount = GeneratedDocumentCount(statementCreationRequest);
            // Orders by ResponsiblePartyExternalId using StringLogicalComparer, then by
            // FinancialCenter, and replaces Statements with the new list.
            statementCreationRequest.Statements = statementCreationRequest.Statements.OrderBy(s => s.ResponsiblePartyExternalId, new Framework.Util.StringLogicalComparer()).ThenBy(s=>s.FinancialCenter).ToList();
            // The error count is the number of statements whose IsSuccess is false; it is only
            // logged and not stored on the request.
            var errorCount = ErrorCount(statementCreationRequest);

            BatchProcessLogger.Current.Info(string.Format("Partner Statement Retrieve - done Generated Count: {0} ErrorCount: {1}", statementCreationRequest.GeneratedDocumentCount,  errorCount));
        }

        private int GeneratedDocumentCount(PartnerStatementCreationRequest statementCreationRequest )
        {
            var generatedDocumentCount =
                statementCreationRequest.Statements.Count(
                    statement => string.IsNullOrEmpty(statement.Pdf) == false);

            return generatedDocumentCount;
        }

        private int ErrorCount(PartnerStatementCreationRequest statementCreationRequest)
        {
            var errors =
                statementCreationRequest.Statements.Count(
                    statement => statement.IsSuccess == false);

            return errors;
        }
    }
}
