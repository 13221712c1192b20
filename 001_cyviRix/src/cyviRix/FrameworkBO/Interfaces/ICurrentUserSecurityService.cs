/*
 * Declares yes-or-no permission checks for the current user, covering general access, new, delete,
 * modify and select. Most checks come in two overloads, one taking a Permission and one taking a
 * security Guid, plus one Permission check made on behalf of a parent user id.
 */
using AppService.Core.Security;
using System;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface ICurrentUserSecurityService
    {
        bool IsAllowed(Permission permission);
        bool IsAllowed(Guid securityUid);
        bool IsAllowedOnBehalfOf(Permission permission, Guid parentUserId);
        bool IsNewAllowed(Permission permission);
        bool IsNewAllowed(Guid securityUid);
        bool IsDeleteAllowed(Permission permission);
        bool IsDeleteAllowed(Guid securityUid);
        bool IsModifyAllowed(Permission permission);
        bool IsModifyAllowed(Guid securityUid);
        bool IsSelectAllowed(Permission permission);
        bool IsSelectAllowed(Guid securityUid);
    }
}
