using System.ServiceModel;
using System.ServiceModel.Channels;

namespace cyviRix.FrameworkBO.TransactionPortal
{
    /// <summary>
    /// The WCF client of the clearinghouse's transaction portal: each call goes through the channel of the
    /// endpoint configured as "TransactionPortal.TransactionPortalPortType", or of the binding and address given.
    /// </summary>
    public class TransactionPortalPortTypeClient : ClientBase<TransactionPortalPortType>, TransactionPortalPortType
    {
        public TransactionPortalPortTypeClient() { }

        public TransactionPortalPortTypeClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public TransactionResponse archiveResponse(ArchiveResponseRequest archiveResponseReq) { return Channel.archiveResponse(archiveResponseReq); }
        public System.Threading.Tasks.Task<TransactionResponse> archiveResponseAsync(ArchiveResponseRequest archiveResponseReq) { return Channel.archiveResponseAsync(archiveResponseReq); }
        public TransactionResponse sendFileRcm(FileUpload inputFile) { return Channel.sendFileRcm(inputFile); }
        public System.Threading.Tasks.Task<TransactionResponse> sendFileRcmAsync(FileUpload inputFile) { return Channel.sendFileRcmAsync(inputFile); }
        public RequestResponsesResponse requestResponses(ResponseRequest responseReq) { return Channel.requestResponses(responseReq); }
        public System.Threading.Tasks.Task<RequestResponsesResponse> requestResponsesAsync(ResponseRequest responseReq) { return Channel.requestResponsesAsync(responseReq); }
        public TransactionResponse releaseClaim(ReleaseClaimRequest releaseClaimReq) { return Channel.releaseClaim(releaseClaimReq); }
        public System.Threading.Tasks.Task<TransactionResponse> releaseClaimAsync(ReleaseClaimRequest releaseClaimReq) { return Channel.releaseClaimAsync(releaseClaimReq); }
        public ValidateClaimResponse validateClaim(ValidateClaimRequest validateClaimReq) { return Channel.validateClaim(validateClaimReq); }
        public System.Threading.Tasks.Task<ValidateClaimResponse> validateClaimAsync(ValidateClaimRequest validateClaimReq) { return Channel.validateClaimAsync(validateClaimReq); }
        public TransactionResponse archiveFile(FileRequest fileReq) { return Channel.archiveFile(fileReq); }
        public System.Threading.Tasks.Task<TransactionResponse> archiveFileAsync(FileRequest fileReq) { return Channel.archiveFileAsync(fileReq); }
        public TransactionResponse sendFile(FileUpload inputFile) { return Channel.sendFile(inputFile); }
        public System.Threading.Tasks.Task<TransactionResponse> sendFileAsync(FileUpload inputFile) { return Channel.sendFileAsync(inputFile); }
        public TransactionResponse sendEligRequest(EligibilityRequest req) { return Channel.sendEligRequest(req); }
        public System.Threading.Tasks.Task<TransactionResponse> sendEligRequestAsync(EligibilityRequest req) { return Channel.sendEligRequestAsync(req); }
        public ComplianceResponse sendCompliance(ComplianceRequest req) { return Channel.sendCompliance(req); }
        public System.Threading.Tasks.Task<ComplianceResponse> sendComplianceAsync(ComplianceRequest req) { return Channel.sendComplianceAsync(req); }
        public sendEMEDIXComplianceResponse sendEMEDIXCompliance(sendEMEDIXComplianceRequest request) { return Channel.sendEMEDIXCompliance(request); }
        public System.Threading.Tasks.Task<sendEMEDIXComplianceResponse> sendEMEDIXComplianceAsync(sendEMEDIXComplianceRequest request) { return Channel.sendEMEDIXComplianceAsync(request); }
        public FileResponse requestFile(FileRequest fileReq) { return Channel.requestFile(fileReq); }
        public System.Threading.Tasks.Task<FileResponse> requestFileAsync(FileRequest fileReq) { return Channel.requestFileAsync(fileReq); }
        public FileStatementResponse requestFileStatement(FileStatementRequest fileReq) { return Channel.requestFileStatement(fileReq); }
        public System.Threading.Tasks.Task<FileStatementResponse> requestFileStatementAsync(FileStatementRequest fileReq) { return Channel.requestFileStatementAsync(fileReq); }
        public TransactionResponse sendFileStatement(FileUploadStatement inputFile) { return Channel.sendFileStatement(inputFile); }
        public System.Threading.Tasks.Task<TransactionResponse> sendFileStatementAsync(FileUploadStatement inputFile) { return Channel.sendFileStatementAsync(inputFile); }
        public TransactionResponseReport getEligReportANSI(ANSIEligibilityRequest req) { return Channel.getEligReportANSI(req); }
        public System.Threading.Tasks.Task<TransactionResponseReport> getEligReportANSIAsync(ANSIEligibilityRequest req) { return Channel.getEligReportANSIAsync(req); }
        public DirectoryListResponses requestDirectoryListStatements(DirectoryListStatementRequest dirListReq) { return Channel.requestDirectoryListStatements(dirListReq); }
        public System.Threading.Tasks.Task<DirectoryListResponses> requestDirectoryListStatementsAsync(DirectoryListStatementRequest dirListReq) { return Channel.requestDirectoryListStatementsAsync(dirListReq); }
        public DirectoryListResponses requestDirectoryList(DirectoryListRequest dirListReq) { return Channel.requestDirectoryList(dirListReq); }
        public System.Threading.Tasks.Task<DirectoryListResponses> requestDirectoryListAsync(DirectoryListRequest dirListReq) { return Channel.requestDirectoryListAsync(dirListReq); }
        public CustomFileTransferListResponses requestCustomFileTransferList(CustomFileTransferListRequest customFileTransferListReq) { return Channel.requestCustomFileTransferList(customFileTransferListReq); }
        public System.Threading.Tasks.Task<CustomFileTransferListResponses> requestCustomFileTransferListAsync(CustomFileTransferListRequest customFileTransferListReq) { return Channel.requestCustomFileTransferListAsync(customFileTransferListReq); }
        public TransactionResponse sendEligRequestANSI(ANSIEligibilityRequest req) { return Channel.sendEligRequestANSI(req); }
        public System.Threading.Tasks.Task<TransactionResponse> sendEligRequestANSIAsync(ANSIEligibilityRequest req) { return Channel.sendEligRequestANSIAsync(req); }
        public TransactionResponse sendClaimStatusRequestANSI(ANSIEligibilityRequest req) { return Channel.sendClaimStatusRequestANSI(req); }
        public System.Threading.Tasks.Task<TransactionResponse> sendClaimStatusRequestANSIAsync(ANSIEligibilityRequest req) { return Channel.sendClaimStatusRequestANSIAsync(req); }
        public TransactionResponseReport getCsiReportANSI(ANSIEligibilityRequest req) { return Channel.getCsiReportANSI(req); }
        public System.Threading.Tasks.Task<TransactionResponseReport> getCsiReportANSIAsync(ANSIEligibilityRequest req) { return Channel.getCsiReportANSIAsync(req); }
        public RefreshResponse refresh(RefreshRequest req) { return Channel.refresh(req); }
        public System.Threading.Tasks.Task<RefreshResponse> refreshAsync(RefreshRequest req) { return Channel.refreshAsync(req); }
    }
}
