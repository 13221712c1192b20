/*
 * Answers permission questions for the signed-in user by reading the user id from the current user
 * context on each call and passing it to the security service. Each check has two forms. The
 * Permission form calls the service's matching per-user check. The Guid form fetches the whole
 * permission record for that object and reads one flag from it.
 */
using System;
using AppService.Core.Security;
using AppService.Core.Services.Users;
using cyviRix.FrameworkBO.Interfaces;
using FrameworkBO.Server.Interfaces.Security;

namespace FrameworkBO.Server.Security
{
    public class AppServerCurrentUserSecurityService : ICurrentUserSecurityService
    {
        private readonly ICurrentUserContext _currentUserContext;
        private readonly ISecurityService _securityService;

        public AppServerCurrentUserSecurityService(ICurrentUserContext currentUserContext, ISecurityService securityService)
        {
            _currentUserContext = currentUserContext;
            _securityService = securityService;
        }

        public bool IsAllowed(Permission permission)
        {
            // CurrentUser is read at call time rather than stored in the constructor, so the
            // answer follows whichever user the context holds when the check runs.
            return _securityService.IsAllowed(_currentUserContext.CurrentUser.UserId, permission);
        }

        public bool IsAllowed(Guid securityUid)
        {
            // With SecurityService, an unknown object Guid yields a record whose flags are all
            // false, so the answer is false; the null test also turns a null result into false.
            var result = _securityService.GetSecurityPermission(_currentUserContext.CurrentUser.UserId, securityUid);
            return result != null && result.IsAllowed;
        }

        public bool IsAllowedOnBehalfOf(Permission permission, Guid parentUserId)
        {
            // In SecurityService this limits the match to entries whose ParentId equals
            // parentUserId, then reads the Allow bit of the first one.
            return _securityService.IsAllowedOnBehalfOf(_currentUserContext.CurrentUser.UserId, permission, parentUserId);
        }

        public bool IsDeleteAllowed(Permission permission)
        {
            return _securityService.IsDeleteAllowed(_currentUserContext.CurrentUser.UserId, permission);
        }

        public bool IsDeleteAllowed(Guid securityUid)
        {
            var result = _securityService.GetSecurityPermission(_currentUserContext.CurrentUser.UserId, securityUid);
            return result != null && result.IsDeleteAllowed;
        }

        public bool IsModifyAllowed(Permission permission)
        {
            return _securityService.IsModifyAllowed(_currentUserContext.CurrentUser.UserId, permission);
        }

        public bool IsModifyAllowed(Guid securityUid)
        {
            var result = _securityService.GetSecurityPermission(_currentUserContext.CurrentUser.UserId, securityUid);
            return result != null && result.IsModifyAllowed;
        }

        public bool IsNewAllowed(Permission permission)
        {
            return _securityService.IsNewAllowed(_currentUserContext.CurrentUser.UserId, permission); ;

        }

        public bool IsNewAllowed(Guid securityUid)
        {
            var result = _securityService.GetSecurityPermission(_currentUserContext.CurrentUser.UserId, securityUid);
            // The Guid form reads IsCreateAllowed, which SecurityService fills from the mask's New
            // bit, so it agrees with the Permission form of IsNewAllowed.
            return result != null && result.IsCreateAllowed;
        }

        public bool IsSelectAllowed(Permission permission)
        {
            return _securityService.IsSelectAllowed(_currentUserContext.CurrentUser.UserId, permission);
        }

        public bool IsSelectAllowed(Guid securityUid)
        {
            var result = _securityService.GetSecurityPermission(_currentUserContext.CurrentUser.UserId, securityUid);
            return result != null && result.IsSelectAllowed;
        }
    }
}
