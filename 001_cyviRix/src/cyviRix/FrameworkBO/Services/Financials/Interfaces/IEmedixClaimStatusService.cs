/*
 * Handles claim status requests and responses, checks whether any active payer defines claim
 * status, and builds check details for superbills.
 */
using System.Collections.Generic;
using cyviRix.FrameworkBO.Services.Financials.Models;

namespace cyviRix.FrameworkBO.Services.Financials.Interfaces
{
    public interface IEmedixClaimStatusService
    {
        ProcessClaimStatusResponse ProcessClaimStatus(ProcessClaimStatusRequest request);
        ProcessClaimStatusResponse ProcessFormattedClaimStatus(ProcessClaimStatusRequest request);
        /// <summary>
        /// Takes an existing response and the sent response content, and returns a response.
        /// </summary>
        ProcessClaimStatusResponse ProcessClaimStatusSendResponseContent(ProcessClaimStatusResponse response, string sendResponseContent);
        bool IsClaimStatusPayerDefinedOnAnyActiveInsurancePayer();
        IEnumerable<ClaimStatusCheckDetails> GetClaimStatusCheckDetailsForSuperbillList(IEnumerable<System.Guid> superbillUidList);
    }
}
