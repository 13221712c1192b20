/*
 * Declares creating statements for a partner from external responsible party ids, which returns
 * the creation request. A separate call completes that request's batch within an object context.
 */
using System;
using System.Collections.Generic;
using Neo.Core;

namespace FrameworkBO.Server.Partner.Statements.Interfaces
{
    public interface IPartnerStatementCreateStatementsForPartner
    {
        PartnerStatementCreationRequest CreateStatements(IEnumerable<string> responsiblePartyExternalIds, Guid integrationPartnerUid);

        void CompleteBatch(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest);
    }
}
