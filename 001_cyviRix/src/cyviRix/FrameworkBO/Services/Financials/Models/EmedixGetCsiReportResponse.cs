using cyviRix.FrameworkBO.TransactionPortal;

namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    public class EmedixGetCsiReportResponse : TransactionPortalResponseBase
    {
        public string RetVal { get; set; }

        public string FormattedResponse { get; set; }
    }
}
