/*
 * Routes an allowed-email lookup to the implementation for a given send group. The injected
 * collection is keyed by NotificationSendGroup. Each call finds the lookup for the requested group
 * and hands it the person's id, returning that lookup's result unchanged.
 */
using FrameworkBO.Server.Notifications.PersonNotification.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using cyviRix.FrameworkBO.Services.Email.Models;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.Notifications.PersonNotification.BusinessLogic
{
    public sealed class AllowedEmailAddressForPersonDispatcher : IAllowedEmailAddressForPersonDispatcher
    {
        private readonly IServiceInstanceCollectionWithEnumId<IAllowedEmailAddressForPersonLookupBySendGroup,
                NotificationSendGroup>
            serviceInstanceCollection;

        public AllowedEmailAddressForPersonDispatcher(
            IServiceInstanceCollectionWithEnumId<IAllowedEmailAddressForPersonLookupBySendGroup, NotificationSendGroup>
                serviceInstanceCollection)
        {
            this.serviceInstanceCollection = serviceInstanceCollection;
        }

        public IEnumerable<EmailAddress> AllowedEmailAddresses(NotificationSendGroup sendGroup, System.Guid personUId)
        {
            // The group selects the implementation; only the person id is passed on to it.
            return serviceInstanceCollection.Find(sendGroup).AllowedEmailAddresses(personUId);
        }
    }
}
