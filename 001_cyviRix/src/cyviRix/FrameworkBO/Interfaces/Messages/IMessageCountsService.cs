using System;
using System.Collections.Generic;
using AppService.Core.Models.Messages;
using AppService.Frameworks.Validation;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.Messages
{
    /// <summary>
    /// Counts a user's messages and how urgent the unread ones are.
    /// </summary>
    public interface IMessageCountsService
    {
        /// <summary>
        /// Gets counts of a user's messages and urgency levels.
        /// </summary>
        /// <param name="objContext">Neo object context.</param>
        /// <param name="messageFilterIds">Whitelist/blacklist filter</param>
        /// <param name="urgencyLimit">Limits the urgency counts returned to the top X most urgent unread messages</param>
        CommandResult<MessageCountsDto> GetMessageCounts(ObjectContext objContext, Guid userId, List<Guid> messageFilterIds, int urgencyLimit = 5);
    }
}
