/*
 * Adds the compliance result as one string beside the base response fields.
 */
using cyviRix.FrameworkBO.TransactionPortal;

namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    public class SendComplianceResponse : TransactionPortalResponseBase
    {
        public string Compliance { get; set; }
    }
}
