/*
 * Adds no members to BaseFileRequest; only its type marks the file request.
 */
namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    public class RequestFileRequest : BaseFileRequest { }
}
