/*
 * Decides whether the current user may create prescriptions and orders, complete notes or send
 * orders in an EMR provider's name, and whether they may discontinue drug orders. The provider
 * checks run in the base class, which receives IsCurrentUserAllowedOnBehalfOf as a callback. That
 * callback supplies the current user id and asks the security service for an on-behalf-of
 * permission.
 */
using cyviRix.Prm.BusinessObject;
using System;
using AppService.Core.Security;
using AppService.Core.Services.Users;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Security;
using Neo.Core;
using FrameworkBO.Server.Interfaces.Security;

namespace FrameworkBO.Server.Security
{
    public class DelegateSecurityService : DelegateSecurityServiceBase, IDelegateSecurityService
    {
        private readonly ISecurityService _securityService;
        private readonly ICurrentUserContext _currentUserContext;

        public DelegateSecurityService(ISecurityService securityService, ICurrentUserContext currentUserContext)
        {
            _securityService = securityService;
            _currentUserContext = currentUserContext;
        }

        public bool CanCreatePrescriptionAsEmrProvider(Provider provider)
        {
            return base.CanCreatePrescriptionAsEmrProvider(provider, IsCurrentUserAllowedOnBehalfOf);
        }

        public bool CanCreateOrderAsEmrProvider(Provider provider)
        {
            return base.CanCreateOrderAsEmrProvider(provider, IsCurrentUserAllowedOnBehalfOf);
        }

        public bool CanCompleteNoteAsEmrProvider(ObjectContext context, Guid providerUid)
        {
            return base.CanCompleteNoteAsEmrProvider(context, providerUid, IsCurrentUserAllowedOnBehalfOf);
        }

        public bool CanSendOrderAsEmrProvider(ObjectContext context, Guid providerUid)
        {
            return base.CanSendOrderAsEmrProvider(context, providerUid, IsCurrentUserAllowedOnBehalfOf);
        }

        public bool HasRxDiscontinueRights()
        {
            // Either the delete or the discontinue permission grants the right; || skips the
            // second lookup when the first returns true.
            return _securityService.IsAllowed(_currentUserContext.CurrentUser.UserId, Permission.PrmDrugOrderDelete)
                || _securityService.IsAllowed(_currentUserContext.CurrentUser.UserId, Permission.PrmDrugOrderDiscontinue);
        }

        /// <summary>
        /// Fits the callback shape the base methods take, a permission plus the parent user's Guid,
        /// with the current user's id added here.
        /// </summary>
        private bool IsCurrentUserAllowedOnBehalfOf(Permission permission, Guid parentUserUid)
        {
            return _securityService.IsAllowedOnBehalfOf(_currentUserContext.CurrentUser.UserId, permission, parentUserUid);
        }
    }
}
