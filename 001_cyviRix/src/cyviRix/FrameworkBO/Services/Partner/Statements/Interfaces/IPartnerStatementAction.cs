/*
 * One step of partner statement processing, run against an ObjectContext and a
 * PartnerStatementCreationRequest.
 */
using cyviRix.FrameworkBO.Services.Partner.Statements.Models;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.Partner.Statements.Interfaces
{
	public interface IPartnerStatementAction
	{
		void PerformAction(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest);
	}
}
