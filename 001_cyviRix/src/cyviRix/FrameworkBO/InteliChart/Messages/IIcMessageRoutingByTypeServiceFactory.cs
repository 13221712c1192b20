/*
 * Declares a factory returning the routing service for an IcMessageRoutingByTypeEnum value.
 */
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.InteliChart.Messages
{
    public interface IIcMessageRoutingByTypeServiceFactory
    {
        IIcMessageRoutingByTypeService GetInstance(IcMessageRoutingByTypeEnum routingByType);
    }
}
