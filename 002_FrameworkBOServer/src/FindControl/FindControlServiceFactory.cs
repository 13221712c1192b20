/*
 * Turns a find control id into a ready IFindControlService. TryGet loads the behavior, which may
 * be dynamic, and refuses token types the behavior does not admit. It then chooses an
 * implementation type from ServiceAQN, from the fixed name mapping, or from the dynamic or default
 * service type. The instance comes from the StructureMap container and is initialized with the
 * behavior. Get wraps TryGet and throws on failure. The public error builders give other code the
 * same message wording.
 */
using System;
using AppService.Core.Models.Security;
using FrameworkBO.Server.Interfaces.FindControl;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.AngularFindControl;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using StructureMap;

namespace FrameworkBO.Server.FindControl
{
    public class FindControlServiceFactory : IFindControlServiceFactory
    {
        /// <summary>The token types a behavior without its own AllowedTokenType admits.</summary>
        public static readonly TokenType DefaultTokenType = AngularFindControlService.DefaultListFindControlBehaviorTokenType;

        private readonly IAngularFindControlService _angularFindControlService;
        private readonly IContainer _container;

        /// <summary>
        /// Used when no class name is known and the behavior is not dynamic.
        /// </summary>
        private readonly Type _defaultServiceType = typeof(FindControlEntityObjectService);

        private readonly Type _dynamicServiceType = typeof(DynamicFindControlEntityObjectService);

        public FindControlServiceFactory(
            IAngularFindControlService angularFindControlService,
            IContainer container
        )
        {
            _angularFindControlService = angularFindControlService;
            _container = container;
        }

        /// <summary>
        /// By default, some `ListFindControlBehavior` entries are configured without a `ServiceAQN`.
        /// </summary>
        /// <remarks>
        /// Ideally, the data in the database would be adjusted to specify the correct `ServiceAQN` for these entries. 
        /// However, since these are PRM defaults, it adds flexibility to mirror these values within the FrameworkBO (API-side).
        /// </remarks>
        private string HotFixClassName(string className, ListFindControlBehavior find)
        {
            // Only a null ServiceAQN on the behavior with this fixed uid is replaced. The name is
            // built with nameof and carries no assembly part, so Type.GetType looks it up only in
            // the calling assembly and the core library. Every other case returns className
            // unchanged.
            if (find.ServiceAQN == null)
            {
                if (find.FindControlBehaviorUid == new Guid("C5EC25AD-B3CA-42CB-B938-33A02A00CBC0"))
                    className = $"{nameof(FrameworkBO)}.{nameof(Server)}.{nameof(FindControl)}.{nameof(FindControlProblemStatusService)}";
            }

            return className;
        }

        public bool TryGet(
            ObjectContext oc,
            string Id,
            TokenType currentUserTokenType,
            out IFindControlService service,
            out string errorMsg
        )
        {
            // assume failure
            service = null;
            errorMsg = null;

            // Find comes back null when the id matches no behavior.
            var possiblyDynamicFindControlBehavior = _angularFindControlService.GetPossiblyDynamicFindControlBehavior(oc, Id);
            var find = possiblyDynamicFindControlBehavior.Find;
            if (find == null)
            {
                // dang, find id does not exist!
                errorMsg = BehaviorError(Id);
                return false;
            }

            // checks if currentUserTokenType is allowed to access the current findcontrol
            if (!IsUserAllowedAccess(Id, find, currentUserTokenType, out errorMsg))
            {
                return false;
            }

            // which implementation to use
            Type svcType;

            var className = HotFixClassName(find.ServiceAQN, find);
            if (className == null)
                svcType = possiblyDynamicFindControlBehavior.IsDynamic
                    ? _dynamicServiceType
                    : _defaultServiceType;
            else
                svcType = Type.GetType(className, true);

            //Get the correct instance from container using svcType
            var unboxed = _container.GetInstance(svcType);
            service = (IFindControlService)unboxed;

            ((FindControlBaseService)service).Initialize(find);

            return true;
        }

        public IFindControlService Get(
            ObjectContext oc,
            string Id,
            TokenType currentUserTokenType
        )
        {
            // The error message from TryGet becomes the exception text.
            if (!TryGet(oc, Id, currentUserTokenType, out var service, out var errorMsg))
                throw new Exception(errorMsg);
            return service;
        }

        private bool IsUserAllowedAccess(string id, ListFindControlBehavior find, TokenType currentUserTokenType,
            out string errorMsg)
        {
            // PublicPoolToken is refused before any behavior setting is read.
            if (currentUserTokenType.Equals(TokenType.PublicPoolToken))
            {
                errorMsg = TokenTypeError(id, currentUserTokenType);
                return false;
            }

            // A null AllowedTokenType falls back to the default set. HasFlag passes only if every
            // bit of the user's token type is in the allowed set; for example, allowed A|B admits
            // A but refuses C.
            var allowableTokenTypes = 
                (TokenType?)find?.AllowedTokenType ?? AngularFindControlService.DefaultListFindControlBehaviorTokenType;

            if (!allowableTokenTypes.HasFlag(currentUserTokenType))
            {
                errorMsg = TokenTypeError(id, currentUserTokenType);
                return false;
            }

            errorMsg = null;
            return true;
        }

        public static string BehaviorError(string Id)
        {
            return $"Unable to find Id \"{Id}\" in {nameof(ListFindControlBehavior)} table.";
        }

        public static string TokenTypeError(string Id, TokenType userTokenType)
        {
            return $"FindControl \"{Id}\" does not allow TokenType \"{userTokenType}\".";
        }

    }
}
