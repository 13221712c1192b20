/*
 * Decides whether a user may send electronic prior authorization requests or see the ePA
 * accelerator, and sends outbound messages synchronously for the base class. Each check first
 * loads the user's settings into the injected settings repository with Init. If that load fails,
 * the check stops with a fixed load-error message; otherwise it goes on to license and permission
 * checks that use the loaded repository. Every permission lookup in this class goes through
 * HasPermission, which asks the security service.
 */
using AppService.Core.Models.Security;
using AppService.Core.Security;
using AppService.Core.Services.Users;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.EPA;
using FrameworkBO.Server.Interfaces.Security;
using FrameworkBO.Server.Interfaces.UserSettings;
using cyviRix.Framework.Context;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO;
using cyviRix.FrameworkBO.Interfaces.Util;
using cyviRix.FrameworkBO.Util;
using cyviRix.FrameworkBO.Util.Surescripts.Epa;
using cyviRix.Prm.BusinessObject.Interfaces;
using System;

namespace FrameworkBO.Server.EPA
{
    public class EpaCommonService : EpaCommonServiceBase, IEpaCommonService, IEpaCommonServiceBase
    {
        private readonly IPrmCurrentUserSettingsRepository _prmCurrentUserSettingsRepository;
        private readonly ISecurityService _securityService;
        private readonly ICurrentUserContext _currentUserContext;

        private const string EpaUserLoadError = "The ePA settings could not be loaded for the current user.";
        private const string EpaNotLicensed = "You are not licensed to use ePA.";
        private const string EpaDenyAccess = "You do not have access to electronic prior authorization.";

        public EpaCommonService(
            IPrmCurrentUserSettingsRepository prmCurrentUserSettingsRepository,
            ISecurityService securityService,
            ICurrentUserContext currentUserContext)
        {
            _prmCurrentUserSettingsRepository = prmCurrentUserSettingsRepository;
            _securityService = securityService;
            _currentUserContext = currentUserContext;
        }

        /// <summary>
        /// When Init reports no settings, returns a denied result under the base's
        /// EpaFullPermissionName with the load-error message as its only message. Otherwise the
        /// base decides, using a permission callback bound to this userId.
        /// </summary>
        public ComplexPermissionResultDto IsSendEpaAllowed(Guid userId)
        {
            var currentUserExists = _prmCurrentUserSettingsRepository.Init(userId);
            if (!currentUserExists)
            {
                return new ComplexPermissionResultDto(EpaFullPermissionName, false, new[] { EpaUserLoadError });
            }

            return base.IsSendEpaAllowed(_prmCurrentUserSettingsRepository, x => HasPermission(userId, x));
        }

        /// <summary>
        /// Runs three checks in a fixed order for the user taken from the current user context and
        /// returns the first failure: settings load, then license, then the
        /// AllowToShowEPAAcceleratorInOpenItems permission. For example, a licensed user without
        /// that permission gets Failure with the access-denied message, while a user who passes all
        /// three gets Success.
        /// </summary>
        public CommandResult IsUserAllowedToShowEPAAccelerator()
        {
            var currentUser = _currentUserContext.CurrentUser;

            var currentUserExists = _prmCurrentUserSettingsRepository.Init(currentUser.UserId);
            if (!currentUserExists)
            {
                return CommandResult.Failure(EpaUserLoadError);
            }

            if (!IsValidEpaLicense(_prmCurrentUserSettingsRepository))
            {
                return CommandResult.Failure(EpaNotLicensed);
            }

            // Check for required permissions
            if (!HasPermission(currentUser.UserId, Permission.AllowToShowEPAAcceleratorInOpenItems))
            {
                return CommandResult.Failure(EpaDenyAccess);
            }
            return CommandResult.Success();
        }

        /// <summary>
        /// The one place where permission questions reach the security service, used both directly
        /// and as the callback given to the base.
        /// </summary>
        private bool HasPermission(Guid userId, Permission permission) => _securityService.IsAllowed(userId, permission);

        /// <summary>
        /// Forwards the given server context's PRM database, the transmission type and the outbound
        /// message to the synchronous send utility, and returns its string reply unchanged.
        /// </summary>
        public override string SendNorsaviaMessageSync(
            PRMServerContext serverContext,
            string transmissionType,
            string outboundMsg)
        {
            return NorsaviaUtil.CallNorsaviaSync(serverContext.PrmDatabase, transmissionType, outboundMsg);
        }
    }
}
