/*
 * Contract for security on one object, identified by objectUid inside an ObjectContext. It reads
 * the object's permissions, lists the users and groups attached to it, and replaces that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.Security;
using AppService.Frameworks.Core.Extensions;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using FrameworkBO.Server.Security;

namespace FrameworkBO.Server.Interfaces.Security
{
    public interface ISecurityUserGroupService
    {
        SecurityPermissionsDto GetSecurityPermissions( ObjectContext oc, Guid objectUid );
        IEnumerable<SecurityUserGroupDto> GetSecurityUsersAndUserGroups( ObjectContext oc, Guid objectUid );
        /// <summary>
        /// parentObjectUid may be null; validationErrors is an out list, so it is always assigned
        /// on a normal return, alongside the bool outcome.
        /// </summary>
        bool UpdateSecurityUsersAndUserGroups( ObjectContext oc, Guid securityUid, Guid? parentObjectUid, string objectName, Guid objectUid, List<SecurityUserGroupDto> securityUserGroups, out List<string> validationErrors );
    }
}
