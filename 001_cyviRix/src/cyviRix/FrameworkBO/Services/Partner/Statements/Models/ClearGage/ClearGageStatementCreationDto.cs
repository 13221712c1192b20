/*
 * Response shapes for ClearGage statement requests: a batch-level result holding its statements,
 * and the per-statement entry with its XML, PDF, identifiers and error texts.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Partner.Statements.Models.ClearGage
{
    public class ClearGageStatementCreationDto
    {
        public ClearGageStatementCreationDto()
        {
            Statements = new List<ClearGageStatementDto>();
        }

        /// <summary>
        /// Statements is a public field rather than a property. It starts as an empty list, so it
        /// is null only if it is reassigned.
        /// </summary>
        [JsonProperty(Order = 1)]
        public IEnumerable<ClearGageStatementDto> Statements;

        public bool IsSuccess { get; set; }

        public string Error { get; set; }

        public string BatchProcessName { get; set; }

        public int GeneratedDocumentCount { get; set; }

        public int MaxResponsibleParties { get; set; }
    }

    [System.Serializable]
    public class ClearGageStatementDto
    {
        public bool IsSuccess { get; set; }

        public string ErrorSummary { get; set; }

        public string ErrorDetails { get; set; }

        public string ResponsiblePartyExternalId { get; set; }

        public string ClearGageId { get; set; }

        public string FinancialCenter { get; set; }

        public string Xml { get; set; }

        public string Pdf { get; set; }
    }
}
