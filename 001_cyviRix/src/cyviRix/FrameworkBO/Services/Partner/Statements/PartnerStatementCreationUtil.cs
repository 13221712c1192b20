/*
 * Helpers shared by statement creation. They turn external ids into per-statement entries, pick
 * which entries can be processed, and record errors either on the whole request or on one entry.
 * Entries start out successful with an empty responsible-party uid, and a later lookup fills in
 * the uids. IsSelectable then admits only entries that are still successful, have no error
 * details, and have a resolved uid.
 */
namespace cyviRix.FrameworkBO.Services.Partner.Statements
{
    using cyviRix.FrameworkBO.Services.Partner.Statements.Interfaces;
    using cyviRix.FrameworkBO.Services.Partner.Statements.Models;
    using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class PartnerStatementCreationUtil : IPartnerStatementCreationUtil
    {
        private const string NoStatementGeneratedText = "No statement generated for the responsible party";
        
        /// <summary>
        /// Distinct is needed because different external ids can resolve to the same responsible
        /// party. For example, ids A and B that both map to one uid produce a one-element list.
        /// </summary>
        public List<Guid> GetSelectableResponsiblePartyUids(
            PartnerStatementCreationRequest statementCreationRequest)
        {
            var result = statementCreationRequest
                .RequestedStatements
                .Where(IsSelectable)
                .Select(statementDto => statementDto.ResponsiblePartyUid)
                .Distinct()
                .ToList();

            return result;
        }

        /// <summary>
        /// A null or empty id list returns early and leaves RequestedStatements as it was, rather
        /// than clearing it.
        /// </summary>
        public void InitFromRequest(
            PartnerStatementCreationRequest statementCreationRequest, IEnumerable<string> responsiblePartyExternalIds)
        {
            if (responsiblePartyExternalIds == null)
            {
                return;
            }
            
            var uniqueIds = new HashSet<string>();
            bool IsDuplicate(string externalId)
            {
                return !uniqueIds.Add(externalId);
            }
    
            var statementsPerStatementInstanceData = new List<PartnerStatementPerStatementInstanceData>();
            var externalIds = responsiblePartyExternalIds.ToList();

            if (!externalIds.Any())
            {
                return;
            }

            foreach (var externalId in externalIds.ToList())
            {
                // Duplicates are dropped and first-seen order is kept. For example, the ids x, y,
                // x produce two entries, x and y.
                if (IsDuplicate(externalId))
                {
                    continue;
                }

                // Each entry starts successful, with Guid.Empty as its uid and no PDF or XML. That
                // empty uid keeps IsSelectable false until a lookup resolves the entry.
                var statementPerStatementInstanceData =
                    new PartnerStatementPerStatementInstanceData
                    {
                        ResponsiblePartyUid = Guid.Empty,
                        ResponsiblePartyExternalId = externalId,
                        IsSuccess = true,
                        Pdf = null,
                        Xml = null
                    };

                statementsPerStatementInstanceData.Add(statementPerStatementInstanceData);
            }
            
            statementCreationRequest.RequestedStatements = statementsPerStatementInstanceData;
        }

        public bool IsSelectable(PartnerStatementPerStatementInstanceData statementPerStatementInstanceData)
        {
            if (statementPerStatementInstanceData == null)
            {
                return false;
            }

            // Only ErrorDetails is checked, so an entry with a summary but no details still counts
            // as selectable if it succeeded and its uid is resolved.
            return
                statementPerStatementInstanceData.IsSuccess &&
                string.IsNullOrEmpty(statementPerStatementInstanceData.ErrorDetails) &&
                statementPerStatementInstanceData.ResponsiblePartyUid != Guid.Empty;
        }

        public void SetCreationError(
            PartnerStatementCreationRequest statementCreationRequest, string error)
        {
            statementCreationRequest.IsSuccess = false;
            statementCreationRequest.Error = error;
        }

        /// <summary>
        /// A null or empty summary is replaced with the default text. The log line below uses the
        /// argument as passed, so in that case the summary appears blank in the log.
        /// </summary>
        public void SetStatementDtoError(
            PartnerStatementPerStatementInstanceData statementPerStatementInstanceData,
            string errorSummary, string errorDetails)
        {
            statementPerStatementInstanceData.IsSuccess = false;
            statementPerStatementInstanceData.ErrorSummary =
                !string.IsNullOrEmpty(errorSummary) ? errorSummary : NoStatementGeneratedText;
            statementPerStatementInstanceData.ErrorDetails = errorDetails;

            BatchProcessLogger.Current.Error(
                $"Partner Statement Error - ExternalId: {statementPerStatementInstanceData.ResponsiblePartyExternalId} BatchProcessDetailUid: {statementPerStatementInstanceData.BatchProcessDetailUid} {errorSummary}, {errorDetails}");
        }
    }
}
