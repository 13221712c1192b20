/*
 * Resolves a find-control id to a service instance. TryGet looks the behavior up among active
 * ListFindControlBehavior rows, then falls back to the dynamic find-control service. It checks the
 * caller's token type against the behavior's allowed types, picks a service type name, and has the
 * StructureMap container build that type with the behavior supplied as a dependency. Get wraps
 * TryGet and throws on failure.
 */
using System;
using Neo.Core;
using Neo.Framework;

using AppService.Core.Models.FindControl;
using AppService.Core.Models.Security;

using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Interfaces;
using StructureMap;

namespace cyviRix.FrameworkBO.FindControl
{
    public class FindControlServiceFactory : IFindControlServiceFactory
    {
        /// <summary>
        /// Allowed token types used when a behavior sets no AllowedTokenType of its own.
        /// </summary>
        public static readonly TokenType DefaultTokenType = TokenType.User | TokenType.Administrator | TokenType.Provider;
        private readonly IDynamicFindControlService _dynamicFindControlService;
        private readonly IContainer _container;
        private readonly Type _defaultServiceType = typeof(FindControlEntityObjectService);
        private readonly Type _dynamicServiceType = typeof(DynamicFindControlEntityObjectService);

        public FindControlServiceFactory(IDynamicFindControlService dynamicFindControlService, IContainer container)
        {
            _dynamicFindControlService = dynamicFindControlService;
            _container = container;
        }

        private string HotFixClassName(string className, ListFindControlBehavior find)
        {
            // Applies only when no ServiceAQN is set, so an explicit service type on the behavior
            // is never replaced.
            if (find.ServiceAQN==null && find.FindControlBehaviorUid == new Guid("C5EC25AD-B3CA-42CB-B938-33A02A00CBC0")) // ProblemStatus FC
            {
                className = "FrameworkBO.Server.FindControl.FindControlProblemStatusService";
            }

            return className;
        }

        public bool TryGet(ObjectContext oc, string Id, TokenType currentUserTokenType, out IFindControlService service, out string errorMsg)
        {
            service = null;
            errorMsg = null;

            ListFindControlBehavior find = GetFindControlBehavior(oc, Id);
            if (find is null)
            {
                find = _dynamicFindControlService.GetListFindControlBehavior(oc, Id);
                if (find is null)
                {
                    errorMsg = BehaviorError(Id);
                    return false;
                }
            }

            if (!IsUserAllowedAccess(Id, find, currentUserTokenType, out errorMsg))
            {
                return false;
            }

            // ServiceAQN takes precedence; otherwise dynamic behaviors get
            // DynamicFindControlEntityObjectService and all others get
            // FindControlEntityObjectService, by full name.
            string serviceClassName = find.ServiceAQN ?? (_dynamicFindControlService.IsDynamicFindControlBehavior(find) ? (_dynamicServiceType.FullName) : (_defaultServiceType.FullName));
            serviceClassName = HotFixClassName(serviceClassName, find);

            // The true argument makes an unresolvable name throw instead of returning null, so
            // this failure surfaces as an exception even from TryGet, not as false.
            Type findControlServiceType = Type.GetType(serviceClassName, true);
            // With(find) passes this behavior to the service constructor, which each service type
            // shown here takes as its first argument.
            var instance = _container.With(find).GetInstance(findControlServiceType);
            service = (IFindControlService)instance;
            return true;
        }

        public IFindControlService Get(ObjectContext oc, string Id, TokenType currentUserTokenType)
        {
            if (!TryGet(oc, Id, currentUserTokenType, out IFindControlService service, out var errorMsg))
            {
                throw new Exception(errorMsg);
            }

            return service;
        }

        public bool IsUserAllowedAccess(string id, ListFindControlBehavior find, TokenType currentUserTokenType, out string errorMsg)
        {

            // None must be rejected explicitly, because HasFlag with a zero value is true for
            // every allowed set.
            if (currentUserTokenType.Equals(TokenType.None))
            {
                errorMsg = TokenTypeError(id, currentUserTokenType);
                return false;
            }

            var allowedTokenType = (TokenType?)find?.AllowedTokenType ?? DefaultTokenType;
            // Every bit of the caller's token type must be allowed. With the default
            // User|Administrator|Provider, Provider passes, but a combined value with any bit
            // outside that set fails.
            if (!allowedTokenType.HasFlag(currentUserTokenType))
            {
                errorMsg = TokenTypeError(id, currentUserTokenType);
                return false;
            }
            errorMsg = null;
            return true;
        }

        private static ListFindControlBehavior GetFindControlBehavior(ObjectContext objectContext, string Id)
        {
            ObjectFactoryView<ListFindControlBehavior> factory = new ListFindControlBehaviorFactory(objectContext);
            ListFindControlBehavior find = factory.FindFirst(ListFindControlBehavior.ColumnNames.Inactive + " = 0 and " + ListFindControlBehavior.ColumnNames.Id + " = {0}", Id);
            return find;
        }

        public static string BehaviorError(string Id)
        {
            return "Unable to find Id \"" + Id + "\" in ListFindControlBehavior table.";
        }

        public static string TokenTypeError(string Id, TokenType userTokenType)
        {
            return $"FindControl \"{Id}\" does not allow TokenType \"{userTokenType}\".";
        }
    }
}
