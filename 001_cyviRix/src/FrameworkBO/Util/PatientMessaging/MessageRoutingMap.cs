using System;
using System.Linq;
using System.Xml.Linq;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Util.PatientMessaging
{
    /// <summary>
    /// Builds the portal message routing map from the practice's message-to-user-group routing: one
    /// route per message subtype, for every provider and service site, enabled when the subtype's
    /// name carries the portal flag. The routes name no message routing, so the default one applies.
    /// </summary>
    public class MessageRoutingMap : IDisposable
    {
        private const string PortalFlag = "[[Allow_From_Portal=TRUE]]";

        public string GetDefaultRoutingMapXml(ObjectContext objectContext, PatientMessagesToUserGroup routePatientMessages)
        {
            var root = new XElement("PatientPortalMessageRouting");
            if (routePatientMessages != null)
            {
                root.Add(routePatientMessages.PatientMessages.Select(m => new XElement("MessageRoute",
                    new XAttribute("MessageSubTypeUid", m.MessageSubTypeUid),
                    new XAttribute("ProviderUid", Guid.Empty),
                    new XAttribute("ServiceSiteUid", Guid.Empty),
                    new XAttribute("MessageRoutingUid", Guid.Empty),
                    new XAttribute("Enabled", (m.MessageSubTypeName ?? string.Empty).EndsWith(PortalFlag)))));
            }

            return new XDocument(root).ToString();
        }

        public void Dispose()
        {
        }
    }
}
