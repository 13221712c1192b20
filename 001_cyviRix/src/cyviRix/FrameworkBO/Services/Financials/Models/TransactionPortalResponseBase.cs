using cyviRix.FrameworkBO.TransactionPortal;

namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    /// <summary>
    /// Outcome of a call to the eMedix transaction portal: Success, or the portal's message.
    /// </summary>
    public abstract class TransactionPortalResponseBase
    {
        public bool Success { get; set; }

        public string Message { get; set; }
    }
}
