/*
 * Calendar entry with string IDs for itself and its default provider, and an optional default
 * service-site Guid.
 */
using System;

namespace AppService.Core.Models.Lists
{
    public class CalendarDto
    {
        public string DefaultProviderId { get; set; }
        public Guid? DefaultServiceSiteId { get; set; }
        public string Description { get; set; }
        public string ExternalId { get; set; }
        public string Id { get; set; }
    }
}
