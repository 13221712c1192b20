using AppService.Core.Models.PatientPortal;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Service that will provide settings for the patient portal.
    /// </summary>
    public interface IPatientPortalMessageRoutingService
    {
        /// <summary>
        /// Gets the patient portal message setting.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="patientUid">The patient Uid.</param>
        /// <returns>List of patient portal settings.</returns>
        List<PatientPortalMessageSettingsDto> GetPatientPortalMessageSettings(ObjectContext objectContext, Guid patientId);

        /// <summary>
        /// Gets the patient portal routing group.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="messageTypeId">The message type identifier.</param>
        /// <param name="messageSubTypeId">The message sub type identifier.</param>
        /// <param name="providerId">The provider identifier.</param>
        /// <returns>Users and groups dto.</returns>
        UsersAndGroupsDto GetPatientPortalRoutingGroup(ObjectContext objectContext, Guid messageTypeId, Guid messageSubTypeId, Guid providerId);

        /// <summary>
        /// Gets the patient portal message routing users and groups.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="patientId">The patient identifier.</param>
        /// <param name="messageSubTypeId">The message sub type identifier.</param>
        /// <param name="providerOrServiceSiteId">The provider or service site identifier.</param>
        /// <param name="calendarId">The calendar identifier.</param>
        /// <returns>Users and groups list.</returns>
        PatientPortalMessageUsersAndGroupsDto GetPatientPortalMessageRoutingUsersAndGroups(ObjectContext objectContext, Guid patientId, Guid messageSubTypeId, Guid? providerOrServiceSiteId, Guid? calendarId = null);

        /// <summary>
        /// Get the message routing type.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <returns>Routing type</returns>
        PatientPortalMessageRoutingTypeEnum GetMessageRoutingType(ObjectContext objectContext);
    }
}
