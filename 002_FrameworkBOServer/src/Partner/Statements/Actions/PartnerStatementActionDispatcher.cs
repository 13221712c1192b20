/*
 * Runs one named step of a statement run. It looks up the IPartnerStatementAction registered for
 * the given PartnerStatementActions value in the injected collection and calls it with the context
 * and request. It keeps no state of its own between calls.
 */
using Neo.Core;
using FrameworkBO.Server.Partner.Statements.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;

namespace FrameworkBO.Server.Partner.Statements.Actions
{
	public sealed class PartnerStatementActionDispatcher : IPartnerStatementActionDispatcher
	{
		private readonly IServiceInstanceCollectionWithEnumId<IPartnerStatementAction, PartnerStatementActions> serviceInstanceCollection;

		public PartnerStatementActionDispatcher(IServiceInstanceCollectionWithEnumId<IPartnerStatementAction, PartnerStatementActions> serviceInstanceCollection)
		{
			this.serviceInstanceCollection = serviceInstanceCollection;
		}

		public void Perform(PartnerStatementActions statementAction, ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest)
		{
			// Whatever Find returns is used directly, so each enum value needs a registered
			// action.
			serviceInstanceCollection.Find(statementAction).PerformAction(objectContext, statementCreationRequest);
		}
	}
}
