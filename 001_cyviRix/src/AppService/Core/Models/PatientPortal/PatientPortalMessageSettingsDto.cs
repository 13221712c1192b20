/*
 * One routing entry: its name, route type, provider or service site Guid, message subtypes, and
 * whether it is the default item.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.PatientPortal
{
    public class PatientPortalMessageSettingsDto
    {
        public bool DefaultRoutingItem { get; set; }
        public List<PatientPortalMessageSubTypeDto> MessageSubTypes { get; set; }
        public string Name { get; set; }
        public Guid ProviderOrServiceSiteId { get; set; }
        public PatientPortalMessageRoutingTypeEnum RouteType { get; set; }
    }
}
