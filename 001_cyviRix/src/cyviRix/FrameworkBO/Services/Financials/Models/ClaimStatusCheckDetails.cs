using System;

namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    /// <summary>
    /// The superbill and payer a claim status check asks about.
    /// </summary>
    [Serializable]
    public class ClaimStatusCheckDetails
    {
        public Guid SuperbillUid { get; set; }

        public string SuperbillExternalId { get; set; }

        public string PayerIdentifier { get; set; }

        public string PayerName { get; set; }
    }
}
