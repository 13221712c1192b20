/*
 * The users and groups attached to one provider or service site route, together with the route's
 * type and name.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.PatientPortal
{
    public class PatientPortalMessageUsersAndGroupsDto
    {
        public Guid ProviderOrServiceSiteId { get; set; }
        public string ProviderOrServiceSiteName { get; set; }
        public PatientPortalMessageRoutingTypeEnum RouteType { get; set; }
        public List<UsersAndGroupsDto> UsersAndGroups { get; set; }
    }
}
