/*
 * Looks up the urgency ID assigned to a message subtype.
 */
using System;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.Messages
{
    public interface IMessageUrgencyService
    {
        Guid GetMessageUrgencyByMessageSubtype(ObjectContext objectContext, Guid messageSubtypeId);
    }
}
