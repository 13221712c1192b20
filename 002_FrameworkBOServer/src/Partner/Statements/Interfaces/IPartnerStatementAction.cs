/*
 * Declares one statement step, run against a creation request within an object context.
 */
using Neo.Core;

namespace FrameworkBO.Server.Partner.Statements.Interfaces
{
    public interface IPartnerStatementAction
    {
        void PerformAction(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest);
    }
}
