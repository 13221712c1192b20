/*
 * Adds the fetched responses as an array, which stays null until set.
 */
using cyviRix.FrameworkBO.TransactionPortal;

namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    public class RequestResponseResponse : TransactionPortalResponseBase
    {
        public Response[] Responses { get; set; }
    }
}
