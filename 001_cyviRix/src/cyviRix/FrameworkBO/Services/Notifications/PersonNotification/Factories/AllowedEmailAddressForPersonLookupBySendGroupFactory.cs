/*
 * Picks the email address lookup that serves a given NotificationSendGroup from all injected
 * lookups. It reads each lookup's InstanceType attribute, parses its InstanceId as a
 * NotificationSendGroup, and returns the first lookup whose parsed value equals the request. When
 * none matches it throws.
 */
using System.Collections.Generic;
using System.Reflection;
using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Services.Notifications.PersonNotification.Interfaces;

namespace cyviRix.FrameworkBO.Services.Notifications.PersonNotification.Factories
{
    public class AllowedEmailAddressForPersonLookupBySendGroupFactory : IAllowedEmailAddressForPersonLookupBySendGroupFactory
    {
        private readonly IEnumerable<IAllowedEmailAddressForPersonLookupBySendGroup> emailAddressLookupBySendGroups;

        public AllowedEmailAddressForPersonLookupBySendGroupFactory(IEnumerable<IAllowedEmailAddressForPersonLookupBySendGroup> emailAddressLookupBySendGroups)
        {
            this.emailAddressLookupBySendGroups = emailAddressLookupBySendGroups;
        }

        /// <summary>
        /// Scans in the enumeration's order, so if two lookups declare the same group the first one
        /// wins.
        /// </summary>
        public IAllowedEmailAddressForPersonLookupBySendGroup GetInstance(NotificationSendGroup sendGroup)
        {
            foreach (var emailAddressLookupBySendGroup in emailAddressLookupBySendGroups)
            {
                // Every injected lookup must carry InstanceTypeAttribute; without it the attribute
                // is null and reading InstanceId on the next line throws.
                InstanceTypeAttribute instanceTypeAttribute = emailAddressLookupBySendGroup.GetType().GetCustomAttribute<InstanceTypeAttribute>();

                NotificationSendGroup notificationSendGroup;
                // An InstanceId that does not parse is skipped instead of failing. TryParse here
                // is case-sensitive, so "patientstatements" would not match.
                var keyFound = System.Enum.TryParse<NotificationSendGroup>(instanceTypeAttribute.InstanceId, out notificationSendGroup);
                if (keyFound && notificationSendGroup == sendGroup)
                {
                    return emailAddressLookupBySendGroup;
                }
            }

            // Reaching this line means no lookup declared the requested group.
            throw new System.NotImplementedException("sendGroup");
        }
    }
}
