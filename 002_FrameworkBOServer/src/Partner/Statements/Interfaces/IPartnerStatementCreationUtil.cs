/*
 * Declares shared helpers for a statement creation request. They cover setup from external ids,
 * selecting responsible parties, and recording errors both on the whole request and on a single
 * statement. Errors on a single statement are split into a summary and details.
 */
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models;

namespace FrameworkBO.Server.Partner.Statements.Interfaces
{
    public interface IPartnerStatementCreationUtil
    {
        /// <summary>
        /// Returns a List of uids, so callers get a concrete collection rather than a lazily
        /// evaluated sequence.
        /// </summary>
        List<Guid> GetSelectableResponsiblePartyUids(PartnerStatementCreationRequest statementCreationRequest);

        void InitFromRequest(PartnerStatementCreationRequest statementCreationRequest, IEnumerable<string> responsiblePartyExternalIds);

        bool IsSelectable(PartnerStatementPerStatementInstanceData statementPerStatementInstanceData);

        void SetCreationError(PartnerStatementCreationRequest statementCreationRequest, string error);

        void SetStatementDtoError(PartnerStatementPerStatementInstanceData statementPerStatementInstanceData, string errorSummary, string errorDetails);
    }
}
