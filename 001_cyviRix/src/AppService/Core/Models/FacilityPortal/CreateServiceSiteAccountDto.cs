/*
 * Names the person, service site and user group of a service-site account, with a Success flag.
 */
using System;

namespace AppService.Core.Models.FacilityPortal
{
    public class CreateServiceSiteAccountDto
    {
        public Guid PersonId { get; set; }
        public Guid ServiceSiteId { get; set; }
        public bool Success { get; set; }
        public Guid UserGroupId { get; set; }
    }
}
