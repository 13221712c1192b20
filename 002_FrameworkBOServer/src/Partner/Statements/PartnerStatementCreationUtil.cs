/*
 * Helper routines for a partner statement request. They turn raw external ids into one entry per
 * distinct id, decide which entries can go on to statement generation, and record errors on the
 * request or on a single entry. An entry counts as failed once IsSuccess is false. Selection also
 * demands a resolved ResponsiblePartyUid and no ErrorDetails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FrameworkBO.Server.Partner.Statements.Interfaces;
using PartnerStatementPerStatementInstanceData = cyviRix.FrameworkBO.Services.Partner.Statements.Models.PartnerStatementPerStatementInstanceData;
using cyviRix.FrameworkBO.ServerLogging.BatchProcessLogging;
using BatchProcessLogger = cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging.BatchProcessLogger;

namespace FrameworkBO.Server.Partner.Statements
{
    public class PartnerStatementCreationUtil : IPartnerStatementCreationUtil
    {
        /// <summary>
        /// Fallback summary used when SetStatementDtoError gets a null or empty summary.
        /// </summary>
        private const string NoStatementGeneratedText = "No statement generated for the responsible party";

        public List<Guid> GetSelectableResponsiblePartyUids(PartnerStatementCreationRequest statementCreationRequest)
        {
            // Distinct collapses entries that resolved to the same party, so two external ids for
            // one party yield one uid.
            return statementCreationRequest
                .RequestedStatements
                .Where(x => IsSelectable(x))
                .Select(statementDto => statementDto.ResponsiblePartyUid)
                .Distinct()
                .ToList();
        }

        public void InitFromRequest(PartnerStatementCreationRequest statementCreationRequest, IEnumerable<string> responsiblePartyExternalIds)
        {
            // Both a null list here and an empty list below return early and leave
            // RequestedStatements as it was.
            if (responsiblePartyExternalIds == null)
            {
                return;
            }

            var uniqueIds = new HashSet<string>();

            // HashSet.Add returns false for a value already seen, so the filter keeps only the
            // first occurrence: ids A, B, A give two entries, A then B, in input order.
            bool IsDuplicate(string externalId)
            {
                return !uniqueIds.Add(externalId);
            }

            var newRequestedStatements = new List<PartnerStatementPerStatementInstanceData>();

            var safeExternalIds = responsiblePartyExternalIds.ToList();

            if (!safeExternalIds.Any())
            {
                return;
            }

            foreach (var externalId in safeExternalIds.ToList()
                .Where(x => !IsDuplicate(x)))
            {
                // Every new entry starts as successful with an empty uid. The caller's later
                // lookup fills in the uid, and entries still empty after it are marked as errors.
                var partnerStatementPerStatementInstanceData = new PartnerStatementPerStatementInstanceData
                {
                    ResponsiblePartyUid = Guid.Empty,
                    ResponsiblePartyExternalId = externalId,
                    IsSuccess = true,
                    Pdf = null,
                    Xml = null
                };

                newRequestedStatements.Add(partnerStatementPerStatementInstanceData);
            }

            statementCreationRequest.RequestedStatements = newRequestedStatements;
        }

        public bool IsSelectable(PartnerStatementPerStatementInstanceData statementPerStatementInstanceData)
        {
            if (statementPerStatementInstanceData == null)
            {
                return false;
            }
            // All three must hold; for example, an entry with IsSuccess true but ErrorDetails set
            // is still not selectable.
            return statementPerStatementInstanceData.IsSuccess
                   && string.IsNullOrEmpty(statementPerStatementInstanceData.ErrorDetails)
                   && statementPerStatementInstanceData.ResponsiblePartyUid != Guid.Empty;
        }

        public void SetCreationError(PartnerStatementCreationRequest statementCreationRequest, string error)
        {
            statementCreationRequest.IsSuccess = false;
            statementCreationRequest.Error = error;
        }

        public void SetStatementDtoError(PartnerStatementPerStatementInstanceData statementPerStatementInstanceData, string errorSummary, string errorDetails)
        {
            statementPerStatementInstanceData.IsSuccess = false;
            // Only the summary has a fallback; errorDetails is stored as given, even when null.
            statementPerStatementInstanceData.ErrorSummary = !string.IsNullOrEmpty(errorSummary) ? errorSummary : NoStatementGeneratedText;
            statementPerStatementInstanceData.ErrorDetails = errorDetails;
            BatchProcessLogger.Current.Error($"Partner Statement Error - ExternalId: {statementPerStatementInstanceData.ResponsiblePartyExternalId} BatchProcessDetailUid: {statementPerStatementInstanceData.BatchProcessDetailUid} {errorSummary}, {errorDetails}");
        }
    }
}
