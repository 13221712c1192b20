/*
 * Routes a partner statement step to its implementation. The injected collection maps each
 * PartnerStatementActions value to an IPartnerStatementAction, and Perform looks up the one for
 * the requested value and runs it.
 */
using cyviRix.FrameworkBO.Services.Partner.Statements.Interfaces;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.Partner.Statements.Actions
{
    public sealed class PartnerStatementActionDispatcher : IPartnerStatementActionDispatcher
    {
        private readonly IServiceInstanceCollectionWithEnumId<IPartnerStatementAction, PartnerStatementActions> serviceInstanceCollection;

        public PartnerStatementActionDispatcher(IServiceInstanceCollectionWithEnumId<IPartnerStatementAction, PartnerStatementActions> serviceInstanceCollection)
        {
            this.serviceInstanceCollection = serviceInstanceCollection;
        }

        public void Perform(PartnerStatementActions statementAction, ObjectContext objectContext,
            PartnerStatementCreationRequest statementCreationRequest)
        {
            // Context and request pass through unchanged, and no exception from the lookup or the
            // action is caught here.
            this.serviceInstanceCollection.Find(statementAction).PerformAction(objectContext, statementCreationRequest);
        }
    }
}
