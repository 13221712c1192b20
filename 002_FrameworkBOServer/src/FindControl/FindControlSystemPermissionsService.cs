/*
 * Decides whether the current user may create, modify or delete items of a list find control.
 * GetSystemPermissions combines three sources per action: the user's security permissions, whether
 * the list editor launch context marks the action as implemented, and the find control's own allow
 * settings. The per-item IsDeleteAllowed first applies that delete permission, then loads the item
 * through a factory resolved by business object name and refuses when the item's UserDefined value
 * is anything but 1, returning a message for the caller to show.
 */
using System;
using System.Linq;
using Neo.Core;
using Neo.Framework;
using AppService.Core.Exceptions;
using AppService.Core.Models.FindControl;
using AppService.Core.Models.Security;
using AppService.Core.Services.Users;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.FindControl;
using FrameworkBO.Server.Interfaces.Security;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FrameworkBO.Server.FindControl
{
    public class FindControlSystemPermissionsService : IFindControlSystemPermissionsService
    {
        private readonly ICurrentUserContext _currentUserContext;
        private readonly ISecurityService _securityService;

        public FindControlSystemPermissionsService(
            ISecurityService securityService,
            ICurrentUserContext currentUserContext,
            IAppServerDbContext dbContextProvider)
        {
            _securityService = securityService;
            _currentUserContext = currentUserContext;
        }

        public FindControlSystemPermissionsDto GetSystemPermissions(ListFindControlBehavior find)
        {
            // Every flag starts false, so a missing piece below leaves that action denied.
            var result = new FindControlSystemPermissionsDto{ IsNewAllowed = false, IsModifyAllowed = false, IsDeleteAllowed = false};
            var editorContext = new ListEditorControlLaunchContextFactory(find.Context)
                .Find($"{nameof(ListEditorControlLaunchContext.FindControlBehaviorUid)} = {{0}}", find.FindControlBehaviorUid)
                .FirstOrDefault();
            // With no launch context for this behavior, new and modify count as not implemented
            // and are denied whatever the security settings say.
            var isNewImplemented = editorContext?.NewImplemented ?? false;
            var isModifyImplemented = editorContext?.ModifyImplemented ?? false;

            // Get permissions using the centralized SecurityService
            var securityPermissions = _securityService.GetSecurityPermission(_currentUserContext.CurrentUser.UserId,
                                                                           find.FindTableUid.AsNullable() ?? find.FindControlBehaviorUid);

            // Security permissions are keyed by FindTableUid, falling back to
            // FindControlBehaviorUid when AsNullable gives null. Each flag needs all its inputs
            // true: create allowed by security with NewImplemented true still yields false when
            // AllowNew is false. Delete does not depend on the launch context.
            result.IsNewAllowed = IsNewAllowed(find, securityPermissions.IsCreateAllowed, isNewImplemented);
            result.IsModifyAllowed = IsModifyAllowed(find, securityPermissions.IsModifyAllowed, isModifyImplemented);
            result.IsDeleteAllowed = IsDeleteAllowed(find, securityPermissions.IsDeleteAllowed);
            return result;
        }

        /// <summary>
        /// Returns false with a message when the user lacks delete rights, the item cannot be
        /// loaded, or the item has a UserDefined value other than 1; otherwise true with an empty
        /// message.
        /// </summary>
        public bool IsDeleteAllowed(ObjectContext oc, ListFindControlBehavior find, Guid itemId, out string deleteMessage)
        {
            {
                deleteMessage = string.Empty;
                var methodPerms = GetSystemPermissions(find);
                if (!methodPerms.IsDeleteAllowed)
                {
                    deleteMessage = $"Delete not allowed for \"{find.Name}\" items.";
                    return false;
                }
                // The item is loaded afresh through its factory, so a record already removed is
                // reported here instead of failing later.
                var entityObject = GetEntityObject(oc, find, itemId);
                if (entityObject == null)
                {
                    deleteMessage = $"Cannot create \"{find.Name}\" item to delete.  Item may have been deleted by another user.";
                    return false;
                }
                // The UserDefined check applies only when the entity map has that column; entities
                // without it go straight to true.
                if (entityObject.EntityMap.Contains(nameof(ExternalAuthenticationAssociation.UserDefined)))
                {
                    // Convert.ToInt16 turns a null value into 0, so an unset UserDefined also
                    // blocks the delete.
                    if (Convert.ToInt16(entityObject.GetProperty(nameof(ExternalAuthenticationAssociation.UserDefined))) != 1)
                    {
                        var entityObjectName = string.Empty;
                        if (entityObject.EntityMap.Contains(nameof(ExternalAuthenticationAssociation.Name)))
                        {
                            entityObjectName = entityObject.GetProperty(nameof(ExternalAuthenticationAssociation.Name)).ToString();
                        }
                        // The message names the item only when the map has a Name column and its
                        // text is non-empty.
                        deleteMessage = !string.IsNullOrEmpty(entityObjectName)
                                            ? $"\"{entityObjectName}\" is a system defined item and cannot be deleted."
                                            : "System defined items cannot be deleted.";
                        return false;
                    }
                }
                return true;
            }
        }

        private bool IsModifyAllowed(ListFindControlBehavior find, bool allowed, bool implemented)
        {
            return allowed && implemented && find.AllowMaintenance;
        }

        private bool IsNewAllowed(ListFindControlBehavior find, bool allowed, bool implemented)
        {
            return allowed && implemented && find.AllowNew;
        }

        private bool IsDeleteAllowed(ListFindControlBehavior find, bool allowed)
        {
            // Both AllowDelete and AllowDestroy permit deletion; any other AllowDeletes value
            // denies it even when security allows.
            return allowed && (find.AllowDelete == ListFindControlBehavior.AllowDeletes.AllowDelete ||
                               find.AllowDelete == ListFindControlBehavior.AllowDeletes.AllowDestroy);
        }

        private ObjectFactory GetObjectFactory(ObjectContext oc, string businessObjectName)
        {
            // The factory type name is the business object name plus Factory; the as cast yields
            // null when the created instance is not an ObjectFactory.
            return Framework.Activation.TypeResolver.CreateInstance($"{businessObjectName}Factory", oc) as ObjectFactory;
        }

        private IEntityObject GetEntityObject(ObjectContext oc, ListFindControlBehavior find, Guid itemId)
        {
            // Uses EditBusinessObject when it is non-empty, otherwise BusinessObject.
            var businessObject = !string.IsNullOrEmpty(find.EditBusinessObject) ? find.EditBusinessObject : find.BusinessObject;
            var objectFactory = GetObjectFactory(oc, businessObject);
            // A missing factory is reported by the caller the same way as a missing item.
            if (objectFactory == null)
            {
                return null;
            }
            return objectFactory.FindObject(itemId);
        }
    }
}
