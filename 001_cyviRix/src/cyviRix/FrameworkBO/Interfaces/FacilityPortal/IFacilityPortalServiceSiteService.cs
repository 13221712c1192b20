/*
 * Declares service site account handling: creating an account for a person at a service site,
 * deleting the site's user group, and removing a single person-to-site relation object.
 */
using AppService.Core.Models.FacilityPortal;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.FacilityPortal
{
    public interface IFacilityPortalServiceSiteService
    {
        CommandResult<CreateServiceSiteAccountDto> CreateAccount(ObjectContext oc, Guid personId, Guid serviceSiteId);

        CommandResult<string> DeleteServiceSiteUserGroup(ObjectContext oc, Guid serviceSiteId);

        void DeleteRelation(ObjectContext oc, RelServiceSitePersonWeb serviceSitePersonWeb);
    }
}
