/*
 * Per-statement entry of the partner result DTO. It has no uid members, so mapping from the
 * instance data leaves those uids out of the response.
 */
namespace cyviRix.FrameworkBO.Services.Partner.Statements.Models
{
    public class PartnerStatementPerStatementResultDto
    {
        public bool IsSuccess { get; set; }

        public string ErrorSummary { get; set; }

        public string ErrorDetails { get; set; }

        public string ResponsiblePartyExternalId { get; set; }

        public string FinancialCenter { get; set; }

        public string PartnerId { get; set; }

        public string Xml { get; set; }

        public string Pdf { get; set; }
    }
}
