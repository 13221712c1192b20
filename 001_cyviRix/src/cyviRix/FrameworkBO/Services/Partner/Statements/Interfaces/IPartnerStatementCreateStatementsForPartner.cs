/*
 * Partner-level entry point. CreateStatements builds a creation request from responsible party
 * external ids and an integration partner Guid without any context, and CompleteBatch finishes
 * that request's batch within an ObjectContext.
 */
using cyviRix.FrameworkBO.Services.Partner.Statements.Models;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Partner.Statements.Interfaces
{
	public interface IPartnerStatementCreateStatementsForPartner
	{
		PartnerStatementCreationRequest CreateStatements(IEnumerable<string> responsiblePartyExternalIds, Guid integrationPartnerUid);
		void CompleteBatch(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest);
	}
}
