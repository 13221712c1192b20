/*
 * Decides whether the current user may act on a message by looking at each of its recipients in
 * turn. A recipient grants access when an access-control row for the message security uid, with
 * that recipient as parent and a positive permission, includes the AddToDo mask bit. The
 * access-control rows are bulk-loaded once per context through a stored fetch, and each later
 * lookup searches the factory.
 */
using System;

using Neo.Core;

using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Interfaces.Messages;

namespace cyviRix.FrameworkBO.Messages
{
    public class MessagePermissionChecker : IMessagePermissionChecker
    {
        // Lazy loaded cache the access control for the user to reduce the amount of calls to the database.
        private AccessControlFactory _accessControlFactory;

        /// <summary>
        /// Returns true at the first recipient with permission and false when there are none,
        /// including a message with no recipients. Recipients whose user-or-group uid is Guid.Empty
        /// are skipped.
        /// </summary>
        public bool DoesCurrentUserHavePermission(Message message, Guid currentUserUid)
        {
            EnsureAccessControlIsLoaded(message.Context, currentUserUid);

            foreach (MessageUser messageUser in message.MessageUserMessage)
            {
                Guid asUserUid = messageUser.CoalesceUserUidUserGroupUid;
                if (asUserUid == Guid.Empty)
                {
                    continue;
                }
                
                if (UserHasPermission(asUserUid))
                {
                    return true;
                }
            }

            return false;
        }

        private bool UserHasPermission(Guid asUserUid)
        {
            var securityUid = SystemGuid.MessageSecurityUid;
            var securityMaskValue = SecurityMask.SecurityMaskValues.AddToDo;

            return HasPermission(securityUid, asUserUid.ToString(), securityMaskValue);
        }

        private bool HasPermission(Guid securityUid, string parentObjectUid, SecurityMask.SecurityMaskValues maskValue)
        {
            // The recipient uid is matched as a string in ParentObjectUid; a missing row or a mask
            // without the requested bit both give false.
            var accessControl = _accessControlFactory.FindFirst("SecurityUid = {0} AND ParentObjectUid = {1} AND Permission > 0", securityUid, parentObjectUid);
            return accessControl != null && (accessControl.SecurityMask.MaskValue & maskValue) != 0;
        }

        /// <summary>
        /// For performance we load in all the permissions for the logged in user.
        /// </summary>
        private void EnsureAccessControlIsLoaded(ObjectContext objectContext, Guid currentUserUid)
        {
            // Check cache...
            if (_accessControlFactory != null && objectContext.IsLoaded(typeof(AccessControl)))
            {
                return;
            }

            _accessControlFactory = new AccessControlFactory(objectContext);
            // Runs the LoadMessageCenter fetch for the current user so that the FindFirst calls
            // above can be answered from the loaded rows.
            objectContext.FetchEntityList("LoadMessageCenter", "@userUid", currentUserUid);
        }
    }
}
