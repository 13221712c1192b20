/*
 * A claim request for claim status; it adds no members of its own.
 */
namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    public class EmedixSendClaimStatusRequest : EmedixClaimRequest { }
}
