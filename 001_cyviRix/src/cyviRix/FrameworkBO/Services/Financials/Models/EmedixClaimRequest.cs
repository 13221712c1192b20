/*
 * Abstract, so only its claim subclasses are created; it adds no members.
 */
namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    public abstract class EmedixClaimRequest : BaseFileRequest { }
}
