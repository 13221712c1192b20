/*
 * Adds no members to BaseFileRequest; only its type marks this archive request.
 */
namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    public class EmedixArchiveResponseRequest : BaseFileRequest { }
}
