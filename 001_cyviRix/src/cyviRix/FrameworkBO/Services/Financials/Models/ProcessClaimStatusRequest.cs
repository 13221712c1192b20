/*
 * Serializable wrapper that holds the claim status check details for one payer check.
 */
using System;

namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    [Serializable]
    public class ProcessClaimStatusRequest
    {
        public ClaimStatusCheckDetails ClaimStatusPayerCheckDetails { get; set; }
    }
}
