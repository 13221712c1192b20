/*
 * Declares reading and saving the facility portal configuration DTO, listing users and user
 * groups, and turning such a list into an XML string.
 */
using AppService.Core.Models.FacilityPortal;
using AppService.Frameworks.Validation;
using Neo.Core;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.FacilityPortal
{
    public interface IFacilityPortalSettingsService
    {
        CommandResult<FacilityPortalConfigurationsDto> GetFacilityPortalConfigurationDto(ObjectContext objectContext);

        CommandResult<bool> PostFacilityPortalConfiguration(ObjectContext objectContext, FacilityPortalConfigurationsDto facilityPortalConfigurationDto);

        IEnumerable<FacilityPortalConfigurationsDto.UserAndUserGroupDto> GetUsersAndUserGroups (ObjectContext objectContext);

        /// <summary>
        /// Takes the same UserAndUserGroupDto sequence that GetUsersAndUserGroups returns, so the
        /// two calls can be chained. It needs no ObjectContext.
        /// </summary>
        string GenerateUsersAndUserGroupsXml(IEnumerable<FacilityPortalConfigurationsDto.UserAndUserGroupDto> usersAndUserGroups);
    }
}
