/*
 * Returns a user's message-center messages as an array in a CommandResult, taking no
 * ObjectContext.
 */
using AppService.Core.Models.Messages;
using AppService.Frameworks.Validation;
using System;

namespace cyviRix.FrameworkBO.Interfaces.Messages
{
    public interface IMessageCenterService
    {
        CommandResult<MessageCenterMessageDto[]> GetMessages(Guid currentUserId);
    }
}
