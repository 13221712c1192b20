using System;
using System.Collections.Generic;
using AppService.Core.Models.Security;

namespace AppService.Core.Security
{
    /// <summary>
    /// Reads a user's access-control rows and user groups from the database.
    /// </summary>
    public interface ISecurityRepository
    {
        IEnumerable<SecurityAccessControlDto> GetUserAccessControl(Guid userId);

        IEnumerable<UserGroupDto> GetUserGroups(Guid userId);
    }
}
