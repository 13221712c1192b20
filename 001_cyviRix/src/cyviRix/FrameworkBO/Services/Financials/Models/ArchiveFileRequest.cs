/*
 * Adds no members to BaseFileRequest; only its type marks the archive-file request.
 */
namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    public class ArchiveFileRequest : BaseFileRequest { }
}
