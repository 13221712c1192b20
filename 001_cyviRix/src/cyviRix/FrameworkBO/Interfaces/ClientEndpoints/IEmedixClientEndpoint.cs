using System;
using System.Collections.Generic;
using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.Services.Financials.Models;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Interfaces.ClientEndpoints
{
    /// <summary>
    /// Exposed over WCF, so every parameter and return type must be serializable; the claim status
    /// methods use request and response containers for this reason.
    /// </summary>
    [WcfDependencyInjection]
    public interface IEmedixClientEndpoint
    {
        /// <summary>
        /// Runs code validation for the given visit and returns the result of the validation call.
        /// </summary>
        CallCodeValidationReturn CallCodeValidation(Guid visitUid);

        /// <summary>
        /// Returns true if at least one active insurance payer has a claim status payer defined;
        /// callers can use this to decide whether claim status checks apply at all.
        /// </summary>
        bool IsClaimStatusPayerDefinedOnAnyActiveInsurancePayer();

        /// <summary>
        /// Get a list of contactable claim status information for superbills checked.
        /// Step 1: Get superbill->claim/patient->insurance information by superbill UID list.
        /// Step 2: Load matching emedix claim status and claim status payer data by insurance valid claim status payer UID list.
        /// Step 3: Sort by money returns claim status method - electronic => emedix,
        ///                                                     (eligible? electronically contacted -> first)
        /// "Submission" mode act as "Production" mode when the Submission mode setting param is set to PRODUCTION.
        /// "Submission" mode act as "Test" mode, but sending test header and all transflo exceptions are suppressed, when the param is set to
        /// TEST_CONTENT_EXCEPTION/
        /// Otherwise, get exception from the client, just as the "Test" mode.
        /// Return all matching contactable claim status information (or null).
        /// </summary>
        /// <param name="superbillUidList">The list of superbill uids to gather the data for.</param>
        /// <returns>All matching contactable claim status information (or null).</returns>
        IEnumerable<ClaimStatusCheckDetails> GetClaimStatusCheckDetailsForSuperbillList(IEnumerable<Guid> superbillUidList);

        /// <summary>
        /// Call RequestDirectoryList() and then call ArchiveFileResponse() passing the filename from each file as FileName.
        /// If everything goes well, return Success. Otherwise, return Failure.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>The result.</returns>
        RequestDirectoryListResponse RequestDirectoryList(EmedixTransactionPortalConnectionMode connectionMode,
            RequestDirectoryListRequest request);

        /// <summary>
        /// 	Call RequestDirectoryStatementList() and then call ArchiveFileResponse() passing the filename from each file as FileName.
        ///     If everything goes well, return Success. Otherwise, return Failure.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>The result.</returns>
        RequestDirectoryListResponse RequestDirectoryStatementList(EmedixTransactionPortalConnectionMode connectionMode,
            RequestDirectoryListRequest request);

        /// <summary>
        /// ONLY USED TO TEST THE WCF/ASYNC ISSUE!!!
        /// </summary>
        Task<RequestDirectoryListResponse> RequestDirectoryListTestWcf(EmedixTransactionPortalConnectionMode connectionMode,
            RequestDirectoryListRequest request);

        /// <summary>
        /// Have emedix return a list of responses.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>The result.</returns>
        RequestResponseResponse RequestResponses(EmedixTransactionPortalConnectionMode connectionMode,
            RequestResponseRequest request);

        /// <summary>
        /// Returns information about the current connection state.
        /// </summary>
        IsConnectedResponse IsConnected(EmedixTransactionPortalConnectionMode connectionMode);

        /// <summary>
        /// Send data to emedix.
        /// </summary>
        SendFileResponse SendFile(EmedixTransactionPortalConnectionMode connectionMode, SendFileRequest request);

        /// <summary>
        /// Send claim status request to emedix.
        /// The requests are ANSI X12N 276.
        /// The response(s) is(are) ANSI X12 277U s.
        /// </summary>
        EmedixSendClaimStatusResponse SendClaimStatusRequestANSI(EmedixTransactionPortalConnectionMode connectionMode, EmedixSendClaimStatusRequest request);

        /// <summary>
        /// 	Retrieve CSI Report from emedix.
        ///     The CSI report is a ANSI X12N 271/270.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>The reply</returns>
        EmedixGetCsiReportResponse GetCsiReportANSI(EmedixTransactionPortalConnectionMode connectionMode, EmedixGetCsiReportRequest request);

        /// <summary>
        /// Archive file via emedix.
        /// </summary>
        ArchiveFileResponse ArchiveFile(EmedixTransactionPortalConnectionMode connectionMode, ArchiveFileRequest request);

        /// <summary>
        /// Archive response file via emedix.
        /// </summary>
        EmedixArchiveResponseResponse ArchiveResponse(EmedixTransactionPortalConnectionMode connectionMode, EmedixArchiveResponseRequest request);

        /// <summary>
        /// Request a file from emedix.
        /// </summary>
        RequestFileResponse RequestFile(EmedixTransactionPortalConnectionMode connectionMode, RequestFileRequest request);

        /// <summary>
        /// Returns the emedix settings object.
        /// </summary>
        EmedixTransactionPortalSettings GetSettings(EmedixTransactionPortalConnectionMode connectionMode);

        /// <summary>
        /// Returns the submission mode object.
        /// </summary>
        SubmissionModeEnum GetSubmissionMode(EmedixTransactionPortalConnectionMode connectionMode);

        /// <summary>
        /// Step 1: Collect data for new claim status: 999 (invalid response) and 18 (exception), then run Step 3.
        /// Step 2: Process claim status response file archived from servers (ANSI X12 277U).
        /// Step 3: Process new claim statuses: 999 and 18.
        /// Since WCF can only handle serializable type of object, ProcessClaimStatusRequest container and ProcessClaimStatusResponse contianer are
        /// added and used here instead of using ProcessClaimStatusArgs and passing the property values back to the caller separately. This
        /// also allows returning information about a process failure step and the exception it encounters to inform the cause of the failure, which is
        /// not possible via passing the ProcessClaimStatusArgs class to the client.
        /// </summary>
        /// <param name="request">The data request.</param>
        /// <returns>The result.</returns>
        ProcessClaimStatusResponse ProcessClaimStatus(ProcessClaimStatusRequest request);

        /// <summary>
        /// Call ProcessClaimStatus, but apply custom filters and sorting to the database data request used to retrieve the data to process with
        /// formatted claim status, in addition to applying all filters and sorting applied from ProcessClaimStatus.
        /// </summary>
        /// <param name="request">The data request.</param>
        /// <returns>The result.</returns>
        ProcessClaimStatusResponse ProcessFormattedClaimStatus(ProcessClaimStatusRequest request);

        /// <summary>
        /// Call ProcessClaimStatus, but set CommandResult.ClaimStatusResponseContent manually to simulate claim status process results.
        /// </summary>
        /// <param name="response">The data request.</param>
        /// <param name="sendResponseContent">Send response content.</param>
        /// <returns>The result.</returns>
        ProcessClaimStatusResponse ProcessClaimStatusSendResponseContent(ProcessClaimStatusResponse response, string sendResponseContent);
    }
}
