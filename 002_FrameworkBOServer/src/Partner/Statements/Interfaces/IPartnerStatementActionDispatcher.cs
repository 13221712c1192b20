/*
 * Declares running the step named by a PartnerStatementActions value against a creation request
 * within an object context.
 */
using FrameworkBO.Server.Partner.Statements.Actions;
using Neo.Core;

namespace FrameworkBO.Server.Partner.Statements.Interfaces
{
    public interface IPartnerStatementActionDispatcher
    {
        void Perform(PartnerStatementActions statementAction, ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest);
    }
}
