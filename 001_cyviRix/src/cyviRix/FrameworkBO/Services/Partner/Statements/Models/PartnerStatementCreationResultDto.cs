/*
 * Result of a partner statement creation request, filled from the request by AutoMapper.
 * Statements is a public field that starts as an empty list and holds one entry per statement.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Partner.Statements.Models
{
    public class PartnerStatementCreationResultDto
    {
        public PartnerStatementCreationResultDto()
        {
            Statements = new List<PartnerStatementPerStatementResultDto>();
        }

        [JsonProperty(Order = 1)]
        public IEnumerable<PartnerStatementPerStatementResultDto> Statements;

        public bool IsSuccess { get; set; }

        public string Error { get; set; }

        public string BatchProcessName { get; set; }

        public int GeneratedDocumentCount { get; set; }

        public int MaxResponsibleParties { get; set; }
    }
}
