/*
 * Contract for one statement creation step, run against an object context and the shared creation
 * DTO.
 */
using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO;
using Neo.Core;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.Statements
{
    public interface IClearGageStatementAction
    {
        void PerformAction(ObjectContext objectContext, ClearGageStatementCreationDto statementCreationDto);
    }
}
