/*
 * Wraps eMedix transaction portal calls: directory listing, fetching and archiving responses,
 * sending files and statements, archiving and requesting files, connection checks and compliance.
 * The portal calls are asynchronous and pair a request type with a response type, except
 * IsConnectedAsync, which takes no request. SendCompliance and SendEmedixCompliance are
 * synchronous forms of the compliance call. SendEmedixCompliance returns a
 * ComplianceResponseEMEDIX.
 */
using cyviRix.FrameworkBO.Services.Financials.Models;
using System.Threading.Tasks;

namespace FrameworkBO.Server.Financials.Clearinghouse.eMedix
{
    public interface IEmedixPortalProxy
    {
        Task<RequestDirectoryListResponse> RequestDirectoryListAsync(RequestDirectoryListRequest request);
        Task<RequestResponseResponse> RequestResponsesAsync(RequestResponseRequest request);
        Task<SendFileResponse> SendFileAsync(SendFileRequest request);
        Task<SendFileStatementResponse> SendFileStatementAsync(SendFileStatementRequest request);
        Task<ArchiveFileResponse> ArchiveFileAsync(ArchiveFileRequest request);
        Task<EmedixArchiveResponseResponse> ArchiveResponseAsync(EmedixArchiveResponseRequest request);
        Task<RequestFileResponse> RequestFileAsync(RequestFileRequest request);
        EmedixTransactionPortalSettings GetSettings();
        SubmissionModeEnum GetSubmissionMode();
        Task<IsConnectedResponse> IsConnectedAsync();
        Task<SendComplianceResponse> SendComplianceAsync(RequestComplianceRequest request);
        SendComplianceResponse SendCompliance(RequestComplianceRequest request);
        cyviRix.FrameworkBO.TransactionPortal.ComplianceResponseEMEDIX SendEmedixCompliance(RequestComplianceRequest request);
    }
}
