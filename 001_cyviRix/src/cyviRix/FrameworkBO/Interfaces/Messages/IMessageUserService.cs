/*
 * Creates one message-user record for each recipient of a message. The two overloads differ only
 * in the type used to describe the recipients.
 */
using cyviRix.FrameworkBO.Messages;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.Messages
{
    public interface IMessageUserService
    {
        void CreateMessageUserForEachRecipient(
            ObjectContext objectContext,
            Message message,
            IEnumerable<RouteByUsersAndGroupsDto> recipients);

        void CreateMessageUserForEachRecipient(
            ObjectContext objectContext,
            Message message,
            IEnumerable<RouteByIdentifier> recipients);
    }
}
