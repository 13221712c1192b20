/*
 * Each method hands its argument straight to the matching operation of the client's Channel and
 * returns the reply unchanged; no request is checked or rewritten here. A sync method blocks the
 * calling thread until the reply arrives or the call throws. Its Async twin runs that same sync
 * call through Task.Run, so a failure is stored in the returned task instead of being thrown where
 * the method is called. All calls on one instance share one channel. As with any WCF client, a
 * faulted channel leaves the instance unusable, and a new client is needed.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace cyviRix.FrameworkBO.TransactionPortal
{
    /// <summary>
    /// The WCF client of the clearinghouse's transaction portal: each call goes through the channel of the
    /// endpoint configured as "TransactionPortal.TransactionPortalPortType", or of the binding and address given.
    /// The Task forms run the operation's XmlSerializer form on a worker thread: Mono's WCF client sends a Task
    /// operation as a separate data-contract operation and never completes its task.
    /// </summary>
    public class TransactionPortalPortTypeClient : ClientBase<TransactionPortalPortType>, TransactionPortalPortType
    {
        /// <summary>
        /// Takes the binding and address from the application configuration and fails if no
        /// matching endpoint is configured there.
        /// </summary>
        public TransactionPortalPortTypeClient() { }

        /// <summary>
        /// For a binding and address built in code; nothing is read from configuration.
        /// </summary>
        public TransactionPortalPortTypeClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        /// <summary>
        /// The request is serialized on the calling thread, which then waits for the full reply.
        /// </summary>
        public TransactionResponse archiveResponse(ArchiveResponseRequest archiveResponseReq) { return Channel.archiveResponse(archiveResponseReq); }
        /// <summary>
        /// The request is serialized only when the worker runs, so changing archiveResponseReq
        /// before the task finishes may change what is sent. The task holds a pool thread for the
        /// whole call and takes no cancellation token.
        /// </summary>
        public System.Threading.Tasks.Task<TransactionResponse> archiveResponseAsync(ArchiveResponseRequest archiveResponseReq) { return System.Threading.Tasks.Task.Run(() => Channel.archiveResponse(archiveResponseReq)); }
        /// <summary>
        /// sendFileRcm and sendFile take the same FileUpload type and differ only in the portal
        /// operation they call.
        /// </summary>
        public TransactionResponse sendFileRcm(FileUpload inputFile) { return Channel.sendFileRcm(inputFile); }
        public System.Threading.Tasks.Task<TransactionResponse> sendFileRcmAsync(FileUpload inputFile) { return System.Threading.Tasks.Task.Run(() => Channel.sendFileRcm(inputFile)); }
        public RequestResponsesResponse requestResponses(ResponseRequest responseReq) { return Channel.requestResponses(responseReq); }
        public System.Threading.Tasks.Task<RequestResponsesResponse> requestResponsesAsync(ResponseRequest responseReq) { return System.Threading.Tasks.Task.Run(() => Channel.requestResponses(responseReq)); }
        public TransactionResponse releaseClaim(ReleaseClaimRequest releaseClaimReq) { return Channel.releaseClaim(releaseClaimReq); }
        public System.Threading.Tasks.Task<TransactionResponse> releaseClaimAsync(ReleaseClaimRequest releaseClaimReq) { return System.Threading.Tasks.Task.Run(() => Channel.releaseClaim(releaseClaimReq)); }
        public ValidateClaimResponse validateClaim(ValidateClaimRequest validateClaimReq) { return Channel.validateClaim(validateClaimReq); }
        public System.Threading.Tasks.Task<ValidateClaimResponse> validateClaimAsync(ValidateClaimRequest validateClaimReq) { return System.Threading.Tasks.Task.Run(() => Channel.validateClaim(validateClaimReq)); }
        /// <summary>
        /// archiveFile and requestFile share the FileRequest type; the first returns a
        /// TransactionResponse and the second a FileResponse.
        /// </summary>
        public TransactionResponse archiveFile(FileRequest fileReq) { return Channel.archiveFile(fileReq); }
        public System.Threading.Tasks.Task<TransactionResponse> archiveFileAsync(FileRequest fileReq) { return System.Threading.Tasks.Task.Run(() => Channel.archiveFile(fileReq)); }
        public TransactionResponse sendFile(FileUpload inputFile) { return Channel.sendFile(inputFile); }
        public System.Threading.Tasks.Task<TransactionResponse> sendFileAsync(FileUpload inputFile) { return System.Threading.Tasks.Task.Run(() => Channel.sendFile(inputFile)); }
        /// <summary>
        /// Takes EligibilityRequest, a different type from the ANSIEligibilityRequest used by the
        /// ANSI calls.
        /// </summary>
        public TransactionResponse sendEligRequest(EligibilityRequest req) { return Channel.sendEligRequest(req); }
        public System.Threading.Tasks.Task<TransactionResponse> sendEligRequestAsync(EligibilityRequest req) { return System.Threading.Tasks.Task.Run(() => Channel.sendEligRequest(req)); }
        /// <summary>
        /// Returns ComplianceResponse directly, while sendEMEDIXCompliance goes through its
        /// message-contract wrappers.
        /// </summary>
        public ComplianceResponse sendCompliance(ComplianceRequest req) { return Channel.sendCompliance(req); }
        public System.Threading.Tasks.Task<ComplianceResponse> sendComplianceAsync(ComplianceRequest req) { return System.Threading.Tasks.Task.Run(() => Channel.sendCompliance(req)); }
        /// <summary>
        /// The caller puts the ComplianceRequest in request.req and reads the result from the
        /// reply's return member.
        /// </summary>
        public sendEMEDIXComplianceResponse sendEMEDIXCompliance(sendEMEDIXComplianceRequest request) { return Channel.sendEMEDIXCompliance(request); }
        public System.Threading.Tasks.Task<sendEMEDIXComplianceResponse> sendEMEDIXComplianceAsync(sendEMEDIXComplianceRequest request) { return System.Threading.Tasks.Task.Run(() => Channel.sendEMEDIXCompliance(request)); }
        public FileResponse requestFile(FileRequest fileReq) { return Channel.requestFile(fileReq); }
        public System.Threading.Tasks.Task<FileResponse> requestFileAsync(FileRequest fileReq) { return System.Threading.Tasks.Task.Run(() => Channel.requestFile(fileReq)); }
        public FileStatementResponse requestFileStatement(FileStatementRequest fileReq) { return Channel.requestFileStatement(fileReq); }
        public System.Threading.Tasks.Task<FileStatementResponse> requestFileStatementAsync(FileStatementRequest fileReq) { return System.Threading.Tasks.Task.Run(() => Channel.requestFileStatement(fileReq)); }
        /// <summary>
        /// FileUploadStatement carries its own credentials and Dsn along with the attachment.
        /// </summary>
        public TransactionResponse sendFileStatement(FileUploadStatement inputFile) { return Channel.sendFileStatement(inputFile); }
        public System.Threading.Tasks.Task<TransactionResponse> sendFileStatementAsync(FileUploadStatement inputFile) { return System.Threading.Tasks.Task.Run(() => Channel.sendFileStatement(inputFile)); }
        /// <summary>
        /// The report calls return TransactionResponseReport; the send calls that take the same
        /// ANSIEligibilityRequest return a plain TransactionResponse.
        /// </summary>
        public TransactionResponseReport getEligReportANSI(ANSIEligibilityRequest req) { return Channel.getEligReportANSI(req); }
        public System.Threading.Tasks.Task<TransactionResponseReport> getEligReportANSIAsync(ANSIEligibilityRequest req) { return System.Threading.Tasks.Task.Run(() => Channel.getEligReportANSI(req)); }
        /// <summary>
        /// Statements and ordinary files are listed through separate operations with separate
        /// request types, but both return DirectoryListResponses.
        /// </summary>
        public DirectoryListResponses requestDirectoryListStatements(DirectoryListStatementRequest dirListReq) { return Channel.requestDirectoryListStatements(dirListReq); }
        public System.Threading.Tasks.Task<DirectoryListResponses> requestDirectoryListStatementsAsync(DirectoryListStatementRequest dirListReq) { return System.Threading.Tasks.Task.Run(() => Channel.requestDirectoryListStatements(dirListReq)); }
        public DirectoryListResponses requestDirectoryList(DirectoryListRequest dirListReq) { return Channel.requestDirectoryList(dirListReq); }
        public System.Threading.Tasks.Task<DirectoryListResponses> requestDirectoryListAsync(DirectoryListRequest dirListReq) { return System.Threading.Tasks.Task.Run(() => Channel.requestDirectoryList(dirListReq)); }
        public CustomFileTransferListResponses requestCustomFileTransferList(CustomFileTransferListRequest customFileTransferListReq) { return Channel.requestCustomFileTransferList(customFileTransferListReq); }
        public System.Threading.Tasks.Task<CustomFileTransferListResponses> requestCustomFileTransferListAsync(CustomFileTransferListRequest customFileTransferListReq) { return System.Threading.Tasks.Task.Run(() => Channel.requestCustomFileTransferList(customFileTransferListReq)); }
        public TransactionResponse sendEligRequestANSI(ANSIEligibilityRequest req) { return Channel.sendEligRequestANSI(req); }
        public System.Threading.Tasks.Task<TransactionResponse> sendEligRequestANSIAsync(ANSIEligibilityRequest req) { return System.Threading.Tasks.Task.Run(() => Channel.sendEligRequestANSI(req)); }
        /// <summary>
        /// Claim status reuses the ANSIEligibilityRequest type of the eligibility calls.
        /// </summary>
        public TransactionResponse sendClaimStatusRequestANSI(ANSIEligibilityRequest req) { return Channel.sendClaimStatusRequestANSI(req); }
        public System.Threading.Tasks.Task<TransactionResponse> sendClaimStatusRequestANSIAsync(ANSIEligibilityRequest req) { return System.Threading.Tasks.Task.Run(() => Channel.sendClaimStatusRequestANSI(req)); }
        public TransactionResponseReport getCsiReportANSI(ANSIEligibilityRequest req) { return Channel.getCsiReportANSI(req); }
        public System.Threading.Tasks.Task<TransactionResponseReport> getCsiReportANSIAsync(ANSIEligibilityRequest req) { return System.Threading.Tasks.Task.Run(() => Channel.getCsiReportANSI(req)); }
        /// <summary>
        /// Passed through like the other calls, with its own request and reply types.
        /// </summary>
        public RefreshResponse refresh(RefreshRequest req) { return Channel.refresh(req); }
        public System.Threading.Tasks.Task<RefreshResponse> refreshAsync(RefreshRequest req) { return System.Threading.Tasks.Task.Run(() => Channel.refresh(req)); }
    }
}
