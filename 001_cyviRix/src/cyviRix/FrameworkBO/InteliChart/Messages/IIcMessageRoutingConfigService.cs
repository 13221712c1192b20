/*
 * Declares reading the routing config for an ObjectContext, fetching its raw XML, and deciding the
 * routing type from a parsed XDocument.
 */
using System.Xml.Linq;
using Neo.Core;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.InteliChart.Messages
{
    public interface IIcMessageRoutingConfigService
    {
        IcMessageRoutingConfig GetConfig(ObjectContext objectContext);
        IcMessageRoutingByTypeEnum GetMessageRoutingType(XDocument routingXDocument);
        string GetMessageRoutingXml(ObjectContext objectContext);
    }
}
