/*
 * Declares a routing strategy that resolves message recipients from a routing request and a
 * routing config, and also implements IServiceInstanceWithInstanceId.
 */
using Neo.Core;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Util.ServiceUtils;

namespace cyviRix.FrameworkBO.InteliChart.Messages
{
    public interface IIcMessageRoutingByTypeService : IServiceInstanceWithInstanceId
    {
        IcMessageRecipients GetMessageRecipients(ObjectContext objectContext, IcMessageRoutingRequest messageRoutingRequest, IcMessageRoutingConfig messageRoutingConfig);
    }
}
