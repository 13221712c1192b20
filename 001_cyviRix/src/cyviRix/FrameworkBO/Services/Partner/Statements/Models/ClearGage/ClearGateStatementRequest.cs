/*
 * Carries the external ids of the responsible parties to create ClearGage statements for. The list
 * starts empty rather than null.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Partner.Statements.Models.ClearGage
{
    public class ClearGateStatementRequest
    {
        public ClearGateStatementRequest()
        {
            ResponsiblePartyExternalIds = new List<string>();
        }

        public List<string> ResponsiblePartyExternalIds { get; set; }
    }
}
