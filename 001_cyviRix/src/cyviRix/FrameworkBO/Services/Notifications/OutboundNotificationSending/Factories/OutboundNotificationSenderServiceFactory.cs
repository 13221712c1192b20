namespace cyviRix.FrameworkBO.Services.Notifications.OutboundNotificationSending.Factories
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    using cyviRix.Framework.CustomAttributes;
    using cyviRix.FrameworkBO.Services.Notifications.Interfaces;

    /// <summary>
    /// Factory to create OutboundNotificationSenderService from InstanceService
    /// </summary>
    public class OutboundNotificationSenderServiceFactory : IOutboundNotificationSenderServiceFactory
    {
        /// <summary>
        /// Instances of OutboundNotificationSenderService
        /// </summary>
        private readonly IEnumerable<IOutboundNotificationSenderService> outboundNotificationSenderService;

        /// <summary>
        /// Creates instance
        /// </summary>
        /// <param name="senderServices">Instances of OutboundNotificationSenderService</param>
        public OutboundNotificationSenderServiceFactory(IEnumerable<IOutboundNotificationSenderService> senderServices)
        {
            this.outboundNotificationSenderService = senderServices;
        }


        /// <summary>
        /// Creates instance of OutboundNotificationSenderService for specific transmission type
        /// </summary>
        /// <param name="transmissionType">Transmission type</param>
        /// <returns>Instance of OutboundNotificationSenderService</returns>
        public IOutboundNotificationSenderService GetSender(string transmissionType)
        {
            // Returns the first service whose InstanceId matches exactly, using a case-sensitive
            // comparison; order follows the injected sequence.
            foreach (var senderService in this.outboundNotificationSenderService)
            {
                var instanceTypeAttribute = senderService.GetType().GetCustomAttribute<InstanceTypeAttribute>();
                // A service without InstanceTypeAttribute, or with a null InstanceId, is not
                // skipped and matches any transmission type, so it must not come before the typed
                // senders.
                if (instanceTypeAttribute != null && instanceTypeAttribute.InstanceId?.Equals(transmissionType) == false)
                {
                    continue;
                }

                return senderService;
            }

            // Thrown when no registered service matches, including when the sequence is empty.
            throw new NotImplementedException(transmissionType);
        }
    }
}
