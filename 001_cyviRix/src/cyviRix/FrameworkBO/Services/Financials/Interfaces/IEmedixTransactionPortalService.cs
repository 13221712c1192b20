/*
 * Declares the portal calls made for one connection mode at a time: directory listings, responses,
 * sending, fetching and archiving files, claim status and report requests, and compliance checks,
 * mostly as Task-returning methods. Settings, submission mode and override settings are read or
 * set synchronously, and compliance is offered in both async and blocking forms.
 */
using cyviRix.FrameworkBO.Services.Financials.Models;
using cyviRix.FrameworkBO.TransactionPortal;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Services.Financials.Interfaces
{
    public interface IEmedixTransactionPortalService
    {
        Task<RequestDirectoryListResponse> RequestDirectoryListAsync(EmedixTransactionPortalConnectionMode connectionMode, RequestDirectoryListRequest request);

        /// <summary>
        /// Uses the same request and response types as RequestDirectoryListAsync, so callers choose
        /// the statement variant by method name, not by argument type.
        /// </summary>
        Task<RequestDirectoryListResponse> RequestDirectoryListStatementAsync(EmedixTransactionPortalConnectionMode connectionMode, RequestDirectoryListRequest request);

        Task<RequestResponseResponse> RequestResponsesAsync(EmedixTransactionPortalConnectionMode connectionMode, RequestResponseRequest request);

        Task<EmedixArchiveResponseResponse> ArchiveResponseAsync(EmedixTransactionPortalConnectionMode connectionMode, EmedixArchiveResponseRequest request);

        Task<IsConnectedResponse> IsConnectedAsync(EmedixTransactionPortalConnectionMode connectionMode);

        Task<SendFileResponse> SendFileAsync(EmedixTransactionPortalConnectionMode connectionMode, SendFileRequest request);

        Task<SendFileStatementResponse> SendFileStatementAsync(EmedixTransactionPortalConnectionMode connectionMode, SendFileStatementRequest request);

        /// <summary>
        /// This method is synchronous and returns nothing; it takes an
        /// EmedixTransactionPortalSettings, the same type GetSettings returns.
        /// </summary>
        void SetOverrideSetings(EmedixTransactionPortalSettings overrideValue);
        Task<ArchiveFileResponse> ArchiveFileAsync(EmedixTransactionPortalConnectionMode connectionMode, ArchiveFileRequest request);

        Task<RequestFileResponse> RequestFileAsync(EmedixTransactionPortalConnectionMode connectionMode, RequestFileRequest request);

        Task<EmedixSendClaimStatusResponse> SendClaimStatusRequestANSIAsync(EmedixTransactionPortalConnectionMode connectionMode, EmedixSendClaimStatusRequest request);

        Task<EmedixGetCsiReportResponse> GetCsiReportANSIAsync(EmedixTransactionPortalConnectionMode connectionMode, EmedixGetCsiReportRequest request);

        /// <summary>
        /// request is optional and defaults to null when callers omit it.
        /// </summary>
        EmedixTransactionPortalSettings GetSettings(EmedixTransactionPortalConnectionMode connectionMode, SendFileStatementRequest request = null);
        SubmissionModeEnum GetSubmissionMode(EmedixTransactionPortalConnectionMode connectionMode);
        /// <summary>
        /// All four inputs, the amounts included, are strings, so the amounts reach it unparsed.
        /// </summary>
        string GetCategoryAndResponseCodeDetails(string totalClaimChargeAmount, string claimPaymentAmount, string categoryCodeExternalId, string responseCodeExternalId);
        Task<SendComplianceResponse> SendComplianceAsync(EmedixTransactionPortalConnectionMode connectionMode, RequestComplianceRequest request);

        /// <summary>
        /// Blocking counterpart of SendComplianceAsync, with the same arguments and result type.
        /// </summary>
        SendComplianceResponse SendCompliance(EmedixTransactionPortalConnectionMode connectionMode, RequestComplianceRequest request);

        TransactionPortal.ComplianceResponseEMEDIX SendEmedixCompliance(EmedixTransactionPortalConnectionMode connectionMode, RequestComplianceRequest request);
    }
}
