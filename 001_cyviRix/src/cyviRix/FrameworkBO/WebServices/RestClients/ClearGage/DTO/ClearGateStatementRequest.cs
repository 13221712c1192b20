/*
 * Request listing responsible party external IDs; the constructor starts the list empty so callers
 * can add to it directly.
 */
namespace cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO
{
    using System.Collections.Generic;

    public class ClearGateStatementRequest
    {
        public ClearGateStatementRequest()
        {
            ResponsiblePartyExternalIds = new List<string>();
        }

        public List<string> ResponsiblePartyExternalIds { get; set; }
    }
}
