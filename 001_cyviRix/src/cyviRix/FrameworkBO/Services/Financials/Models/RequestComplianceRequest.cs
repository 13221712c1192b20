/*
 * Adds no members to BaseFileRequest; only its type marks the compliance request.
 */
namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    public class RequestComplianceRequest : BaseFileRequest { }
}
