/*
 * Carries one statement result of a batch process: responsible party, attachment and detail
 * identifiers, a numeric completion status, error text, a selection flag and the statement XML.
 */
using System;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO
{
    public class BatchProcessStatementResultDto
    {
        public Guid AccountResponsiblePartyUid { get; set; }
        public Guid AttachmentUid { get; set; }
        public Guid BatchProcessDetailUid { get; set; }
        public int CompletionStatus { get; set; }
        public Guid FinancialCenterUid { get; set; }
        public string Error { get; set; }
        public bool Selected { get; set; }
        public Guid StatementBatchDetailUid { get; set; }
        public string StatementXml { get; set; }
    }
}
