/*
 * One portal message routing setting. It ties together a routing, a message subtype, a provider
 * and a service site, each by Guid and display name, with Enabled and SystemMessage flags.
 */
using System;

namespace AppService.Core.Models.PatientPortal
{
    public class PatientPortalMessageConfigurationDto
    {
        public bool Enabled { get; set; }
        public Guid MessageRoutingId { get; set; }
        public string MessageRoutingName { get; set; }
        public Guid MessageSubTypeId { get; set; }
        public string MessageSubTypeName { get; set; }
        public Guid ProviderId { get; set; }
        public string ProviderName { get; set; }
        public Guid ServiceSiteId { get; set; }
        public string ServiceSiteName { get; set; }
        public bool SystemMessage { get; set; }
    }
}
