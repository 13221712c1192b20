namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    /// <summary>
    /// Fields a request to the eMedix transaction portal may carry; each request uses those its call needs.
    /// </summary>
    public abstract class BaseFileRequest
    {
        public byte[] Attachment { get; set; }

        public TransactionPortalReturnTypeEnum TransactionPortalReturnType { get; set; }

        public SourceIdEnum SourceId { get; set; }

        public FileTypeEnum FileType { get; set; }

        public string Format { get; set; }

        public string ClaimData { get; set; }

        public string OrigTraceNumber { get; set; }

        public string EmedixTraceNumber { get; set; }

        public ResponseStatusEnum ResponseStatus { get; set; }

        public string FileId { get; set; }

        public long? ResponseId { get; set; }

        public string PayerCode { get; set; }

        public string SubmitterId { get; set; }
    }
}
