/*
 * Filter list entry: string ID, external ID, description, an optional ExternalTypeId Guid, and a
 * nested ServiceSiteDto holding a site's Guid and name.
 */
using System;

namespace AppService.Core.Models.Lists
{
    public class ExternalPatientFilterDto
    {
        public class ServiceSiteDto
        {
            public Guid Id { get; set; }
            public string Name { get; set; }
        }

        public string Description { get; set; }
        public string ExternalId { get; set; }
        public Guid? ExternalTypeId { get; set; }
        public string Id { get; set; }
        public ServiceSiteDto ServiceSite { get; set; }
    }
}
