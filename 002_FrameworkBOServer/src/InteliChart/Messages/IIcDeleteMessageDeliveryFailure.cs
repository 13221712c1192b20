/*
 * Void handler that takes one message Guid and returns no outcome.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Messages
{
    public interface IIcDeleteMessageDeliveryFailure
    {
        void DeleteMessageDeliveryFailed(Guid messageUid);
    }
}
