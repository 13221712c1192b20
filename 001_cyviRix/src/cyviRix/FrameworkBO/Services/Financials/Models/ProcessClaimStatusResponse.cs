/*
 * Serializable outcome of processing a claim status: a success flag, a message, the superbill's
 * external id and an HTML-formatted result.
 */
using System;

namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    [Serializable]
    public class ProcessClaimStatusResponse
    {
        public bool Success { get; set; }

        public string Message { get; set; }

        public string SuperbillExternalId { get; set; }

        public string FormattedHTML { get; set; }
    }
}
