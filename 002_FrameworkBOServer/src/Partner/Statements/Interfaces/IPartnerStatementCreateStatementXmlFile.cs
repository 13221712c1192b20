/*
 * Declares producing a statement creation request for an XML file from external responsible party
 * ids and a partner uid.
 */
using System;
using System.Collections.Generic;

namespace FrameworkBO.Server.Partner.Statements.Interfaces
{
    public interface IPartnerStatementCreateStatementXmlFile
    {
        PartnerStatementCreationRequest CreateStatementXmlFile(IEnumerable<string> responsiblePartyExternalIds, Guid integrationPartnerUid);
    }
}
