/*
 * Declares two ways to build a statement batch. One starts from external responsible party ids and
 * returns a request. The other takes a request that is already prepared and returns nothing.
 */
using System.Collections.Generic;
using Neo.Core;

namespace FrameworkBO.Server.Partner.Statements.Interfaces
{
    public interface IPartnerStatementCreator
    {
        PartnerStatementCreationRequest CreateBatchFromExternalIds(ObjectContext objectContext, PartnerStatementCreationRequest statementCreationRequest,
            IEnumerable<string> responsiblePartyExternalIds);

        void CreateBatch(ObjectContext objectContext, PartnerStatementCreationRequest statement);
    }
}
