/*
 * Routes each outbound notification message to the sender service whose string id matches the
 * message's transmission type, then hands the whole message to that sender.
 */
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Interfaces.Util.ServiceUtils;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;

namespace FrameworkBO.Server.Notifications.OutboundNotificationSending
{
    public sealed class OutboundNotificationDispatcher : IOutboundNotificationDispatcher
    {
        private readonly IServiceInstanceCollectionWithStringId<IOutboundNotificationSenderService> serviceInstanceCollection;

        public OutboundNotificationDispatcher(IServiceInstanceCollectionWithStringId<IOutboundNotificationSenderService> serviceInstanceCollection)
        {
            this.serviceInstanceCollection = serviceInstanceCollection;
        }

        public void SendNotification(OutboundNotificationMessage onm)
        {
            // The transmission type string is the lookup key. The message is passed on unchanged,
            // and any exception from the chosen sender reaches the caller.
            IOutboundNotificationSenderService sender = serviceInstanceCollection.Find(onm.Identifier.TransmissionType);
            sender.SendNotification(onm);
        }
    }
}
