using System;
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;

namespace AppService.Core.Repositories
{
    /// <summary>
    /// The message lists a count is broken down by: the sub types of a message type and the urgencies.
    /// </summary>
    public interface IListRepository
    {
        /// <summary>The sub types of the message type, by name; all sub types when no type is given.</summary>
        IEnumerable<ListMessageSubType> GetMessageSubTypes(Guid? messageTypeId);

        /// <summary>The urgencies by display order, the active ones only when asked; at most urgencyLimit of them when it is positive.</summary>
        IEnumerable<ListMessageUrgency> GetMessageUrgencies(bool activeOnly, int urgencyLimit = -1);
    }
}
