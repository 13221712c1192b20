/*
 * Contract for helpers that work on the statement creation DTO. They fill it from a request, pick
 * out the selectable responsible parties, decide whether a statement is selectable, and record an
 * error on the whole creation or on one statement.
 */
using System.Collections.Generic;
using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.Statements
{
    public interface IClearGageStatementCreationUtil
    {
        List<System.Guid> GetSelectableResponsiblePartyUids(ClearGageStatementCreationDto statementCreationDto);
        void InitFromRequest(ClearGageStatementCreationDto statementCreationDto,
            ClearGateStatementRequest request);
        bool IsSelectable(ClearGageStatementDto statementDto);

        void SetCreationError(ClearGageStatementCreationDto statementCreationDto, string error);
        void SetStatementDtoError(ClearGageStatementDto statementDto, string errorSummary, string errorDetails);
    }
}
