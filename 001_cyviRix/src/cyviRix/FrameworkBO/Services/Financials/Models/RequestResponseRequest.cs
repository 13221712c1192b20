/*
 * Adds no members to BaseFileRequest; only its type marks the response request.
 */
namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    public class RequestResponseRequest : BaseFileRequest { }
}
