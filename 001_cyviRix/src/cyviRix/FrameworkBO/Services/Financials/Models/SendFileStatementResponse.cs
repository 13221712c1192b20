/*
 * Adds nothing to TransactionPortalResponseBase; only its type marks the statement upload result.
 */
using cyviRix.FrameworkBO.TransactionPortal;

namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    public class SendFileStatementResponse : TransactionPortalResponseBase { }
}
