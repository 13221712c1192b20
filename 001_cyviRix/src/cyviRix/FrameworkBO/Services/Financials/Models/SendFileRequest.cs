/*
 * Adds no members to BaseFileRequest; only its type marks the file upload.
 */
namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    public class SendFileRequest : BaseFileRequest { }
}
