/*
 * Runs the step named by a PartnerStatementActions value, such as BatchCreator or SendToPartner,
 * with the given ObjectContext and creation request.
 */
using cyviRix.FrameworkBO.Services.Partner.Statements.Actions;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.Partner.Statements.Interfaces
{
	public interface IPartnerStatementActionDispatcher
	{
		void Perform(PartnerStatementActions statementAction, ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest);
	}
}
