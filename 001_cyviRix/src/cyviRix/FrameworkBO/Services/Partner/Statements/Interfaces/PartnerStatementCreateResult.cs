/*
 * Property bag for the outcome of one statement: the party, attachment, detail and statement batch
 * detail uids, the financial center, the XML, an error text, a status and a selection flag.
 */
using System;

namespace cyviRix.FrameworkBO.Services.Partner.Statements.Interfaces
{
    public class PartnerStatementCreateResult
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
