/*
 * Adds two byte arrays, RetVal and FormattedResponse, beside the base response fields; each stays
 * null until set.
 */
using cyviRix.FrameworkBO.TransactionPortal;

namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    public class EmedixGetCsiReportResponse : TransactionPortalResponseBase
    {
        public byte[] RetVal { get; set; }

        public byte[] FormattedResponse { get; set; }
    }
}
