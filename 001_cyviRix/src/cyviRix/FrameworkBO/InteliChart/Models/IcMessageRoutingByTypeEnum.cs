/*
 * Message routing modes, where Unknown is the default value 0.
 */
namespace cyviRix.FrameworkBO.InteliChart.Models
{
    public enum IcMessageRoutingByTypeEnum
    {
        Unknown,
        RouteByServiceSite,
        RouteByProvider
    }
}
