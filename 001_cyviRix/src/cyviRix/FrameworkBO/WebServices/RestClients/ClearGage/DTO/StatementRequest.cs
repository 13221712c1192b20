/*
 * Request naming a user and a list of responsible party identifiers, with an optional
 * MainAccountOnly flag that stays null unless set.
 */
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO
{
    public class StatementRequest
    {
        public StatementRequest( Guid userUid, List<string> responsiblePartyUids )
        {
            this.userUid = userUid;
            this.responsiblePartyUids = responsiblePartyUids;
        }

        public Guid userUid { get; set; }
        public List<string> responsiblePartyUids { get; set; }
        public bool? MainAccountOnly { get; set; }
    }
}
