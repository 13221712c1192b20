/*
 * Adds no members to BaseFileRequest; only its type marks the statement upload.
 */
namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    public class SendFileStatementRequest : BaseFileRequest { }
}
