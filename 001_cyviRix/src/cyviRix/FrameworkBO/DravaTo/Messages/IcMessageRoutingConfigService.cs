/*
 * Loads the message routing XML from a product parameter record, parses it and reads the routing
 * type from the RouteBy attribute of its PremiumPatientPortalMessageRouting element. GetConfig
 * must parse before calling GetMessageRoutingType, since the type is read from the parsed
 * document. Malformed XML makes XDocument.Parse throw.
 */
using Neo.Core;
using Neo.Framework;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.DravaTo.Models;
using System;
using System.Xml.Linq;
using System.Xml.XPath;

using cyviRix.FrameworkBO.InteliChart.Messages;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.DravaTo.Messages
{
    public class IcMessageRoutingConfigService : IIcMessageRoutingConfigService
    {
        private static string RootXPath = "//PremiumPatientPortalMessageRouting";

        public IcMessageRoutingConfig GetConfig(ObjectContext objectContext)
        {
            var messageRoutingConfig = new IcMessageRoutingConfig();

            var messageRoutingXmlElement = GetMessageRoutingXml(objectContext);
            messageRoutingConfig.RoutingXDocument = XDocument.Parse(messageRoutingXmlElement);
            messageRoutingConfig.RoutingByType = GetMessageRoutingType(messageRoutingConfig.RoutingXDocument);

            return messageRoutingConfig;
        }

        /// <summary>
        /// Only "provider", in any letter case, selects RouteByProvider. A missing root element, a
        /// missing attribute or any other value falls back to RouteByServiceSite.
        /// </summary>
        public IcMessageRoutingByTypeEnum GetMessageRoutingType(XDocument routingXDocument)
        {
            var messageRouting = routingXDocument.XPathSelectElement(RootXPath);
            var routeBy = messageRouting?.Attribute("RouteBy");
            if (routeBy == null)
            {
                return IcMessageRoutingByTypeEnum.RouteByServiceSite;
            }

            switch (routeBy.Value?.ToLower())
            {
                case "provider":
                    return IcMessageRoutingByTypeEnum.RouteByProvider;
                default:
                    return IcMessageRoutingByTypeEnum.RouteByServiceSite;
            }
        }

        /// <summary>
        /// Returns the raw XMLValue text of the parameter found by its fixed id; GetConfig calls
        /// this again on every request.
        /// </summary>
        public string GetMessageRoutingXml(ObjectContext objectContext)
        {
            var listProductParameterFactory = new ListProductParameterFactory(objectContext);
            var parameter = listProductParameterFactory?.FindObject(new Guid("0D7C1F20-E33D-47F7-ABB1-4BA8A68A3D46"));

            return parameter.XMLValue;
        }
    }
}
