using Neo.Core;
using System;
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Interfaces.Messages
{
    /// <summary>
    /// Sends plain text system notifications to users or user groups as messages of one subtype.
    /// </summary>
    public interface ISystemNotificationCreator
    {
        /// <summary>
        /// Builds a message with a certain message subtype
        /// </summary>
        /// <param name="objectContext">The NEO object context to use.</param>
        /// <param name="messageSubTypeUid">The message subType uid onto which we will create the text notification</param>
        /// <param name="userOrUserGroups">List of ViewFindUserAndUserGroup records </param>
        /// <param name="reason">The reason.</param>
        /// <param name="notification">The notification text.</param>
        bool CreateTextNotification(ObjectContext objectContext, Guid messageSubTypeUid,
            List<ViewFindUserAndUserGroup> userOrUserGroups, string reason, string notification);

        /// <summary>
        /// Builds a message with a certain message subtype
        /// </summary>
        /// <param name="objectContext">The NEO object context to use.</param>
        /// <param name="messageSubTypeUid">The message subType uid onto which we will create the text notification</param>
        /// <param name="userOrUserGroups">List of FindUserGroup uids</param>
        /// <param name="reason">The reason.</param>
        /// <param name="notification">The notification text.</param>
        bool CreateTextNotification(ObjectContext objectContext, Guid messageSubTypeUid,
            IList<Guid> userOrUserGroups, string reason, string notification);
    }
}
