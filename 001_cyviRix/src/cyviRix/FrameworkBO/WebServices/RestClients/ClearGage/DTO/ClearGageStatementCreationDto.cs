/*
 * State object carried through the statement batch steps: requested and resulting statements,
 * outcome, batch name, counts and limit.
 */
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO
{
    using Newtonsoft.Json;

    public class ClearGageStatementCreationDto
    {
        /// <summary>
        /// Order = 1 makes Json.NET write this list after the other serialized members, which
        /// default to order -1.
        /// </summary>
        [JsonProperty(Order = 1)]
        public IEnumerable<ClearGageStatementDto> Statements;

        /// <summary>
        /// Kept out of JSON; holds the requested statements, which validation counts.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<ClearGageStatementDto> RequestedStatements;

        public ClearGageStatementCreationDto()
        {
            Statements = new List<ClearGageStatementDto>();
            RequestedStatements = new List<ClearGageStatementDto>();
        }

        public bool IsSuccess { get; set; }
        public string Error { get; set; }
        public string BatchProcessName { get; set; }
        public int GeneratedDocumentCount { get; set; }
        public int MaxResponsibleParties { get; set; }

        [JsonIgnore]
        public Guid BatchProcessUid { get; set; }
    }
}
