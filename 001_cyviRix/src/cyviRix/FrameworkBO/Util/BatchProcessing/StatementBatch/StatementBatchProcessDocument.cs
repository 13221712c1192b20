using System;

namespace cyviRix.FrameworkBO.Util.BatchProcessing.StatementBatch
{
    /// <summary>
    /// The statement one batch detail generated, kept as the detail's DetailXml: whom it is for, its names, its content
    /// (base64, until the attachment is made) and how long the steps took.
    /// </summary>
    public class StatementBatchProcessDocument
    {
        public StatementBatchProcessDocument() { }

        public StatementBatchProcessDocument(string statementName, Guid accountResponsiblePartyUid, Guid financialCenterUid)
        {
            StatementName = statementName;
            AccountResponsiblePartyUid = accountResponsiblePartyUid;
            FinancialCenterUid = financialCenterUid;
        }

        public string StatementName { get; set; }
        public Guid AccountResponsiblePartyUid { get; set; }
        public Guid FinancialCenterUid { get; set; }
        public string FinancialCenterName { get; set; }
        public DateTime CreationTime { get; set; }
        public string ResponsiblePartyName { get; set; }
        public string ResponsiblePartyFirstName { get; set; }
        public string ResponsiblePartyLastName { get; set; }
        public string ResponsiblePartyMiddleName { get; set; }
        public Guid PersonUid { get; set; }
        public Guid CorporationUid { get; set; }
        public string FullFileName { get; set; }
        public string FileNameExtension { get; set; }
        public string ContentType { get; set; }
        public string MimeType { get; set; }
        public string Document { get; set; }
        public StatementBatchProcessDebugInformation Debug { get; set; } = new StatementBatchProcessDebugInformation();

        /// <summary>The content as bytes (null when none is held).</summary>
        public byte[] DocumentAsBase64() { return string.IsNullOrEmpty(Document) ? null : Convert.FromBase64String(Document); }

        /// <summary>Holds the content, base64-encoded.</summary>
        public void DocumentAsBase64(byte[] content) { Document = content == null ? null : Convert.ToBase64String(content); }
    }

    /// <summary>How long the steps of making the statement took.</summary>
    public class StatementBatchProcessDebugInformation
    {
        public string XmlCreationTimeElapsed { get; set; }
        public string DocumentCreationTimeElapsed { get; set; }
        public string TotalCreationTimeElapsed { get; set; }
    }
}
