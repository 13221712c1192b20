/*
 * Maps a routing type to its registered service by using the enum's name as the instance id, so
 * RouteByServiceSite finds the service whose InstanceId is "RouteByServiceSite".
 */
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using cyviRix.FrameworkBO.DravaTo.Models;

using cyviRix.FrameworkBO.InteliChart.Messages;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.DravaTo.Messages
{
    public class IcMessageRoutingByTypeServiceFactory : IIcMessageRoutingByTypeServiceFactory
    {
        private readonly ServiceInstanceCollectionWithInstanceId<IIcMessageRoutingByTypeService> _instances;
        public IcMessageRoutingByTypeServiceFactory(ServiceInstanceCollectionWithInstanceId<IIcMessageRoutingByTypeService> instances)
        {
            _instances = instances;
        }

        /// <summary>
        /// An enum value whose name matches no registered InstanceId ends in a DeveloperException,
        /// never a null return.
        /// </summary>
        public IIcMessageRoutingByTypeService GetInstance(IcMessageRoutingByTypeEnum routingByType)
        {
            var instanceId = routingByType.ToString();
            var messageRoutingByType = _instances.Find(instanceId);

            if (messageRoutingByType != null)
            {
                return messageRoutingByType;
            }

            throw new DeveloperException("Unable to create instance of IcMessageRoutingTypeService '" + instanceId + "' class.");
        }
    }


}
