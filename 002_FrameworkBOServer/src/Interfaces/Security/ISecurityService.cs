/*
 * Contract for permission checks and user-group lookups keyed by user Guid. It gives a general
 * IsAllowed test, one check on another user's behalf, and one check each for new, delete, modify
 * and select. It exposes access-control and user-group lists, with separate calls to load, store
 * and clear cached copies. It also resolves a domain login to a SecurityIdentifier.
 */
using AppService.Caching.InMemory;
using AppService.Core.Models.Security;
using cyviRix.Prm.BusinessObject;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using AppService.Frameworks.Core.Native;
using AppService.Core.Security;
using AppService.Frameworks.Core.Extensions;
using Microsoft.Extensions.Caching.Memory;
using FrameworkBO.MobileLogging;
using FrameworkBO.Server.Security;

namespace FrameworkBO.Server.Interfaces.Security
{
    public interface ISecurityService
    {
        /// <summary>
        /// parentId and objectUid are optional and default to null, so the shortest call checks
        /// only the user and the permission.
        /// </summary>
        bool IsAllowed(Guid userId, Permission permission, Guid? parentId = null, Guid? objectUid = null);
        bool IsAllowedOnBehalfOf(Guid currentUserId, Permission permission, Guid parentUserId);
        bool IsNewAllowed(Guid userId, Permission permission);
        bool IsDeleteAllowed(Guid userId, Permission permission);
        bool IsModifyAllowed(Guid userId, Permission permission);
        bool IsSelectAllowed(Guid userId, Permission permission);
        bool IsInUserGroup(Guid userId, Guid userGroupId);
        /// <summary>
        /// The three GetSecurityPermission overloads look the same user's permission up by name, by
        /// object Guid or by Permission value.
        /// </summary>
        SecurityPermissionsDto GetSecurityPermission(Guid userId, string permissionName);
        SecurityPermissionsDto GetSecurityPermission(Guid userId, Guid objectId);
        SecurityPermissionsDto GetSecurityPermission(Guid userId, Permission permission);
        IEnumerable<SecurityAccessControlDto> GetAccessControlDtos(Guid userId);
        IEnumerable<SecurityAccessControlDto> LoadAndCacheAccessControl(Guid userId);
        void ClearCachedAccessControlDto(Guid userId);
        IEnumerable<UserGroupDto> GetUserGroups(Guid userId);
        void CacheUserGroups(IEnumerable<UserGroupDto> userGroups, Guid userId);
        IEnumerable<UserGroupDto> GetCachedUserGroups(Guid userId);
        /// <summary>
        /// Because sid is an out parameter, the implementation must assign it before any normal
        /// return, whatever AdUserStatus comes back; callers should check the status before
        /// trusting sid.
        /// </summary>
        AdUserStatus GetSecurityIdentifier(string domain, string userName, string password, out SecurityIdentifier sid);
    }
}
