/*
 * Adds the listed files as an array, which stays null rather than empty until set.
 */
using cyviRix.FrameworkBO.TransactionPortal;

namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    public class RequestDirectoryListResponse : TransactionPortalResponseBase
    {
        public DirectoryListResponse[] DirectoryListResponses { get; set; }
    }
}
