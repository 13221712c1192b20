/*
 * Answers whether the given user has permission on a given message.
 */
using System;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.Messages
{
    using Prm.BusinessObject;

    public interface IMessagePermissionChecker
    {
        bool DoesCurrentUserHavePermission(Message message, Guid currentUserUid);
    }
}
