/*
 * Incoming partner statement request: the responsible party external ids, starting as an empty
 * list, and a flag for skipping PDF generation.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Partner.Statements.Models
{
    public class PartnerStatementRequestDto
    {
        public PartnerStatementRequestDto()
        {
            ResponsiblePartyExternalIds = new List<string>();
        }

        public List<string> ResponsiblePartyExternalIds { get; set; }

        public bool SkipPdfGeneration { get; set; }
    }
}
