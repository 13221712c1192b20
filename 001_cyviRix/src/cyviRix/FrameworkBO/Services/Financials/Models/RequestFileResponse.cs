/*
 * Adds the fetched file's bytes, which stay null until set.
 */
using cyviRix.FrameworkBO.TransactionPortal;

namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    public class RequestFileResponse : TransactionPortalResponseBase
    {
        public byte[] FileContent { get; set; }
    }
}
