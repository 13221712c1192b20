/*
 * Builds statement batches within an ObjectContext. CreateBatchFromExternalIds fills and returns a
 * creation request from responsible party external ids, and CreateBatch creates a batch for a
 * request that already exists.
 */
using cyviRix.FrameworkBO.Services.Partner.Statements.Models;
using Neo.Core;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Partner.Statements.Interfaces
{
	public interface IPartnerStatementCreator
	{
		PartnerStatementCreationRequest CreateBatchFromExternalIds(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest, IEnumerable<string> responsiblePartyExternalIds);
		void CreateBatch(ObjectContext objectContext, PartnerStatementCreationRequest statement);
	}
}
