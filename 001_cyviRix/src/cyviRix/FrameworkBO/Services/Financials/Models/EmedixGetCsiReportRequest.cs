/*
 * A claim request for the CSI report; it adds no members of its own.
 */
namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    public class EmedixGetCsiReportRequest : EmedixClaimRequest { }
}
