/*
 * Adds one byte array, RetVal, beside the base response fields; it stays null until set.
 */
using cyviRix.FrameworkBO.TransactionPortal;

namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    public class EmedixSendClaimStatusResponse : TransactionPortalResponseBase
    {
        public byte[] RetVal { get; set; }
    }
}
