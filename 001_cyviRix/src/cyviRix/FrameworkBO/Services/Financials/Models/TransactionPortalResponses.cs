using cyviRix.FrameworkBO.TransactionPortal;

namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    /// <summary>
    /// Outcome of a call to the eMedix transaction portal: Success, or the portal's message.
    /// </summary>
    public abstract class TransactionPortalResponseBase
    {
        public bool Success { get; set; }

        public string Message { get; set; }
    }

    public class IsConnectedResponse : TransactionPortalResponseBase { }

    public class ArchiveFileResponse : TransactionPortalResponseBase { }

    public class EmedixArchiveResponseResponse : TransactionPortalResponseBase { }

    public class SendFileResponse : TransactionPortalResponseBase { }

    public class SendFileStatementResponse : TransactionPortalResponseBase { }

    public class RequestFileResponse : TransactionPortalResponseBase
    {
        public byte[] FileContent { get; set; }
    }

    public class RequestDirectoryListResponse : TransactionPortalResponseBase
    {
        public DirectoryListResponse[] DirectoryListResponses { get; set; }
    }

    public class RequestResponseResponse : TransactionPortalResponseBase
    {
        public Response[] Responses { get; set; }
    }

    public class SendComplianceResponse : TransactionPortalResponseBase
    {
        public string Compliance { get; set; }
    }

    public class EmedixSendClaimStatusResponse : TransactionPortalResponseBase
    {
        public string RetVal { get; set; }
    }

    public class EmedixGetCsiReportResponse : TransactionPortalResponseBase
    {
        public string RetVal { get; set; }

        public string FormattedResponse { get; set; }
    }
}
