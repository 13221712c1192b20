/*
 * Links a message to its recipients by creating one MessageUser record per recipient in the given
 * object context. Each record sets either UserUid or UserGroupUid according to IsUser. The two
 * overloads do the same work for two recipient DTO types. Neither method saves the context.
 */
using cyviRix.FrameworkBO.Interfaces.Messages;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Messages
{
    public class MessageUserService : IMessageUserService
    {
        public void CreateMessageUserForEachRecipient(
            ObjectContext objectContext,
            Message message,
            IEnumerable<RouteByUsersAndGroupsDto> recipients)
        {
            // The factory is bound to objectContext, so the new MessageUser objects belong to that
            // context's unit of work.
            var messageUserFactory = new MessageUserFactory(objectContext);

            // An empty recipient list creates nothing; a null one throws when enumerated.
            foreach (RouteByUsersAndGroupsDto userOrGroup in recipients)
            {
                MessageUser messageToUser = messageUserFactory.CreateObject();
                messageToUser.MessageUid = message.MessageUid;
                // A recipient that is not a user is treated as a group. Only one of the two ids is
                // set on each record.
                if (userOrGroup.IsUser)
                {
                    messageToUser.UserUid = userOrGroup.Id;
                }
                else
                {
                    messageToUser.UserGroupUid = userOrGroup.Id;
                }
            }
        }
        public void CreateMessageUserForEachRecipient(
            ObjectContext objectContext,
            Message message,
            IEnumerable<RouteByIdentifier> recipients)
        {
            var messageUserFactory = new MessageUserFactory(objectContext);

            // Same routing rule as the other overload: IsUser picks which id column gets Id.
            foreach (RouteByIdentifier userOrGroup in recipients)
            {
                MessageUser messageToUser = messageUserFactory.CreateObject();
                messageToUser.MessageUid = message.MessageUid;
                if (userOrGroup.IsUser)
                {
                    messageToUser.UserUid = userOrGroup.Id;
                }
                else
                {
                    messageToUser.UserGroupUid = userOrGroup.Id;
                }
            }
        }
    }
}
