/*
 * Adds no members to BaseFileRequest; only its type marks the directory-list request.
 */
namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    public class RequestDirectoryListRequest : BaseFileRequest { }
}
