/*
 * Answers permission checks for a user id from that user's access-control entries. The entries are
 * loaded through the repository and cached with a 20-minute sliding expiry, and user groups are
 * cached the same way for 10 minutes. Each check takes the first entry matching the permission and
 * an optional parent or object id, decodes its number into a SecurityMask, and reads one bit; a
 * missing entry gives false. Permission records expose every mask flag at once. A separate helper
 * validates domain credentials and returns the account's security identifier.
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
using FrameworkBO.Server.Interfaces.Security;

namespace FrameworkBO.Server.Security
{
    public class SecurityService : ISecurityService
    {
        private readonly IDralanoCache _dralanoCache;
        private readonly ISecurityRepository _securityRepository;
        private readonly IMobileLog _current = MobileLogger.Current;
        private const string AccessControlCachePrefix = "accessControl:";
        private const string UserGroupsCachePrefix = "userGroups:";
        /// <summary>
        /// One options instance is shared by all access-control cache writes; with sliding expiry,
        /// an entry lapses only after 20 minutes without being read.
        /// </summary>
        private readonly MemoryCacheEntryOptions _defaultCacheItemPolicy = new MemoryCacheEntryOptions() { SlidingExpiration = TimeSpan.FromMinutes(20) }; 

        public SecurityService(IDralanoCache dralanoCache, ISecurityRepository securityRepository)
        {
            _dralanoCache = dralanoCache;
            _securityRepository = securityRepository;
        }

        /// <summary>
        /// The filters are ANDed, and a null parentId or objectUid skips that filter. When several
        /// entries match, the first in list order wins.
        /// </summary>
        private SecurityAccessControlDto GetSecurityAccessControlDto(IEnumerable<SecurityAccessControlDto> accessControlDtos, Permission permission, Guid? parentId = null, Guid? objectUid = null)
        {
            var allowedDto = accessControlDtos
                .Where(x => x.Permission == permission);

            if (parentId != null)
            {
                allowedDto = allowedDto
                    .Where(x => x.ParentId == parentId.Value);
            }

            if (objectUid != null)
            {
                allowedDto = allowedDto
                    .Where(x => x.Id == objectUid.Value);
            }

            return allowedDto.FirstOrDefault();
            
        }

        public bool IsAllowed(Guid userId, Permission permission, Guid? parentId = null, Guid? objectUid = null)
        {
            var securityMask = GetSecurityMask(userId, permission, parentId, objectUid);

            // A user with no matching entry is denied rather than given a default mask.
            return securityMask != null ? securityMask.Allow : false;
        }

        public bool IsAllowedOnBehalfOf(Guid currentUserId, Permission permission, Guid parentUserId)
        {
            // parentUserId is passed as parentId, so only entries whose ParentId equals it count.
            var securityMask = GetSecurityMask(currentUserId, permission, parentUserId);

            return securityMask != null ? securityMask.Allow : false;
        }

        public bool IsNewAllowed(Guid userId, Permission permission)
        {
            var securityMask = GetSecurityMask(userId, permission);

            return securityMask != null ? securityMask.New : false;
        }

        public bool IsDeleteAllowed(Guid userId, Permission permission)
        {
            var securityMask = GetSecurityMask(userId, permission);

            return securityMask != null ? securityMask.Delete : false;
        }

        public bool IsModifyAllowed(Guid userId, Permission permission)
        {
            var securityMask = GetSecurityMask(userId, permission);

            return securityMask != null ? securityMask.Modify : false;
        }

        public bool IsSelectAllowed(Guid userId, Permission permission)
        {
            var securityMask = GetSecurityMask(userId, permission);

            return securityMask != null ? securityMask.Select : false;
        }

        public bool IsInUserGroup(Guid userId, Guid userGroupId)
        {
            // Goes through GetUserGroups, so it uses the cached group list when one is present.
            return GetUserGroups(userId).Any(x => x.UserGroupId == userGroupId);
        }

        public SecurityPermissionsDto GetSecurityPermission(Guid userId, string permissionName)
        {
            // Entries with a null Permission never match because ?. yields null. The IsNullOrEmpty
            // test stops a null name from matching them through null == null.
            var accessControlDto = GetAccessControlDtos(userId).FirstOrDefault(x => x.Permission?.GetDescription() == permissionName && !string.IsNullOrEmpty(permissionName));

            // When nothing matched, accessControlDto?.Id is null, so the all-false record carries
            // no ObjectUid.
            return GetSecurityPermissionDto(accessControlDto, permissionName, accessControlDto?.Id);
        }

        public SecurityPermissionsDto GetSecurityPermission(Guid userId, Guid objectId)
        {
            var accessControlDto = GetAccessControlDtos(userId).FirstOrDefault(x => x.Id == objectId);
            // Unlike the name lookup, a miss still puts the requested objectId in the result;
            // PermissionName is always null for this overload.
            return GetSecurityPermissionDto(accessControlDto, null, accessControlDto?.Id ?? objectId);
        }

        public SecurityPermissionsDto GetSecurityPermission(Guid userId, Permission permission)
        {
            return GetSecurityPermission(userId, permission.GetDescription());
        }

        private SecurityPermissionsDto GetSecurityPermissionDto(SecurityAccessControlDto accessControlDto, string permissionName, Guid? objectId)
        {
            if (accessControlDto != null)
            {
                // The stored number is decoded once into a SecurityMask and each flag is copied
                // out; New becomes IsCreateAllowed.
                var sm = new SecurityMask(accessControlDto.SecurityMaskNumber);
                return new SecurityPermissionsDto
                {
                    PermissionName = permissionName,
                    ObjectUid = accessControlDto.Id,
                    IsAllowed = sm.Allow,
                    IsCreateAllowed = sm.New,
                    IsDeleteAllowed = sm.Delete,
                    IsModifyAllowed = sm.Modify,
                    IsSelectAllowed = sm.Select,
                    IsUserDefinedOnlyAllowed = sm.UserDefined,
                    IsReadOnlyAllowed = sm.ReadOnly,
                    IsCompleteAllowed = sm.Complete,
                    IsOverrideAllowed = sm.Override,
                    IsEveryoneFiltersAllowed = sm.EveryoneFilters,
                    IsWarnAllowed = sm.Warn
                };
            }
            
            // Returned when no entry matched: every flag is false, but the name and object id
            // passed in are kept.
            return new SecurityPermissionsDto
            {
                PermissionName = permissionName,
                ObjectUid = objectId,
                IsAllowed = false,
                IsCreateAllowed = false,
                IsDeleteAllowed = false,
                IsModifyAllowed = false,
                IsSelectAllowed = false,
                IsUserDefinedOnlyAllowed = false,
                IsReadOnlyAllowed = false,
                IsCompleteAllowed = false,
                IsOverrideAllowed = false,
                IsEveryoneFiltersAllowed = false,
                IsWarnAllowed = false
            };
        }

        /// <summary>
        /// Shared by the Is*Allowed methods; returns null instead of an empty mask, and each caller
        /// turns null into false.
        /// </summary>
        private SecurityMask GetSecurityMask(Guid userId, Permission permission, Guid? parentUserId = null, Guid? objectUid = null)
        {
            var accessControlDtos = GetAccessControlDtos(userId);

            var accessControlDto = GetSecurityAccessControlDto(accessControlDtos, permission, parentUserId, objectUid);

            if (accessControlDto == null) return null;
            var securityMask = new SecurityMask(accessControlDto.SecurityMaskNumber);

            return securityMask;
        }

        public IEnumerable<SecurityAccessControlDto> GetAccessControlDtos(Guid userId)
        {
            var accessControlDtos = GetCachedAccessControlDto(userId);

            // A null from the cache counts as a miss: the entries are loaded from the repository
            // and stored.
            if(accessControlDtos == null)
                accessControlDtos = LoadAndCacheAccessControl(userId);

            // ToList hands back a new list each call, so changes to the returned list don't touch
            // the cached list.
            return accessControlDtos.ToList();
        }

        public IEnumerable<SecurityAccessControlDto> LoadAndCacheAccessControl(Guid userId)
        {
            // Goes to the repository on every call, ignoring any cached entry, then writes the
            // result to the cache.
            IEnumerable<SecurityAccessControlDto> accessControlDtos = _securityRepository.GetUserAccessControl(userId);

            CacheAccessControlDto(accessControlDtos, userId);

            return accessControlDtos;
        }

        private void CacheAccessControlDto(IEnumerable<SecurityAccessControlDto> accessControlDtos, Guid userId)
        {
            string key = GetAccessControlKey(userId);

            // The entry is read back as IList<SecurityAccessControlDto>; SecurityRepository
            // returns a List, which fits that type.
            _dralanoCache.Add(key, accessControlDtos, _defaultCacheItemPolicy);
        }

        public void ClearCachedAccessControlDto(Guid userId)
        {
            string key = GetAccessControlKey(userId);

            // After removal, the next check for this user reloads from the repository instead of
            // waiting for the 20-minute expiry.
            _dralanoCache.Remove(key);
        }

        private IEnumerable<SecurityAccessControlDto> GetCachedAccessControlDto(Guid userId)
        {
            string key = GetAccessControlKey(userId);

            return _dralanoCache.Get<IList<SecurityAccessControlDto>>(key);
        }

        private string GetAccessControlKey(Guid userId)
        {
            // Produces "accessControl:" followed by the Guid in its default format, which keeps
            // these keys apart from user-group keys.
            return string.Format("{0}{1}", AccessControlCachePrefix, userId);
        }

        public IEnumerable<UserGroupDto> GetUserGroups(Guid userId)
        {
            bool hitDatabase = false;
            IEnumerable<UserGroupDto> userGroups = GetCachedUserGroups(userId);

            if (userGroups == null)
            {
                // hitDatabase is set only on a miss, so only freshly loaded groups are written
                // back to the cache.
                hitDatabase = true;
                userGroups = _securityRepository.GetUserGroups(userId);
            }

            if (hitDatabase)
                CacheUserGroups(userGroups, userId);

            return userGroups.ToList();
        }

        public void CacheUserGroups(IEnumerable<UserGroupDto> userGroups, Guid userId)
        {
            // Built on each call with a 10-minute sliding expiry, half the 20 minutes used for
            // access-control entries.
            var defaultCacheItemPolicy = new MemoryCacheEntryOptions() { SlidingExpiration = TimeSpan.FromMinutes(10) };
            string key = GetUserGroupKey(userId);

            _dralanoCache.Add(key, userGroups, defaultCacheItemPolicy);
        }

        public IEnumerable<UserGroupDto> GetCachedUserGroups(Guid userId)
        {
            string key = GetUserGroupKey(userId);

            return _dralanoCache.Get<IList<UserGroupDto>>(key);
        }

        private string GetUserGroupKey(Guid userId)
        {
            return string.Format("{0}{1}", UserGroupsCachePrefix, userId);
        }

        #region Active Directory Helper:

        /// <summary>
        /// Returns Success only when validation passes and a SID comes back. A false result or a
        /// null SID gives InvalidCredentials with the reported error logged as a warning, and a
        /// thrown exception gives Exception. sid is set to null first, so it holds a value even
        /// when validation throws.
        /// </summary>
        public AdUserStatus GetSecurityIdentifier(string domain, string userName, string password, out SecurityIdentifier sid)
        {
            sid = null;
            try
            {
                string errorMsg;
                if (NativeAuthentication.Validate(userName, password, domain, out sid, out errorMsg) && sid != null)
                    return AdUserStatus.Success;
                _current.Warn(
                        "Cannot login user '{0}' to domain '{1}'. Error: '{2}'",
                        userName, domain, errorMsg);
                return AdUserStatus.InvalidCredentials;
            }
            catch (Exception ex)
            {
                _current.Error(
                    String.Format(
                        "Cannot validate user '{0}' with AD domain '{1}':", userName, domain),
                    ex);
                return AdUserStatus.Exception;
            }
        }
        
        #endregion
    }
}
