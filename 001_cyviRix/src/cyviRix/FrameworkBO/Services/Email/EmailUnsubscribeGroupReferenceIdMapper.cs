/*
 * Maps notification send groups to the numeric unsubscribe group reference ids held in the local
 * unsubscribe group repository. One method resolves a single group and falls back to 0. The other
 * builds the id list for a set of managed groups: it always includes the caller's group and leaves
 * out GlobalUnsubscribe and any group without a numeric reference.
 */
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.Services.Email
{
    public class EmailUnsubscribeGroupReferenceIdMapper : IEmailUnsubscribeGroupReferenceIdMapper
    {
        private readonly IEmailUnsubscribeGroupRepository _emailUnsubscribeGroupRepository;

        public EmailUnsubscribeGroupReferenceIdMapper(IEmailUnsubscribeGroupRepository emailUnsubscribeGroupRepository)
        {
            _emailUnsubscribeGroupRepository = emailUnsubscribeGroupRepository;
        }

        /// <summary>
        /// 0 means there is no usable reference: no repository row, an empty ReferenceId, or text
        /// that is not an int. For example, "123" gives 123 and "abc" gives 0.
        /// </summary>
        public int GetReferenceId(NotificationSendGroup notificationSendGroup)
        {
            var emailUnsubscribeGroup = _emailUnsubscribeGroupRepository.ReadByNotificationSendGroup(notificationSendGroup);

            if (emailUnsubscribeGroup == null)
            {
                return 0;
            }

            if (string.IsNullOrEmpty(emailUnsubscribeGroup.ReferenceId))
            {
                return 0;
            }

            int referenceId;
            if (!int.TryParse(emailUnsubscribeGroup.ReferenceId, out referenceId))
            {
                return 0;
            }

            return referenceId;
        }

        public List<int> GetListOfUnubscribeGroupReferenceIds(NotificationSendGroup notificationSendGroup, List<NotificationSendGroup> notificationSendGroupsForManagement)
        {
            var result = new List<int>();

            var notificationSendGroups = new List<NotificationSendGroup>();
            // Null means every enum value is managed; an empty list means only the requested group
            // is managed.
            if (notificationSendGroupsForManagement == null)
            {
                // all user managed
                notificationSendGroups = new List<NotificationSendGroup>(Enum.GetValues(typeof(NotificationSendGroup))
                    .OfType<NotificationSendGroup>());
            }
            else
            {
                // explicitly requested user managed send groups
                foreach (var item in notificationSendGroupsForManagement)
                {
                    // Items are copied, so appending the requested group leaves the caller's list
                    // unchanged. Duplicates are kept, so the same id can appear twice in the
                    // result.
                    notificationSendGroups.Add(item);
                }
            }

            // ensure caller requested send group is part of the managed grouping
            if (!notificationSendGroups.Contains(notificationSendGroup))
            {
                // For example, managed list [A] with requested group B becomes [A, B].
                notificationSendGroups.Add(notificationSendGroup);
            }

            foreach (var notificationSendGroupManaged in notificationSendGroups)
            {
                // we never send GlobalUnsubscribe, the EmailUnsubscribeGroupReferenceIdMapper will resolve this to the appropriate reference to this state
                if (notificationSendGroupManaged == NotificationSendGroup.GlobalUnsubscribe)
                {
                    // Skipped even when it is the requested group.
                    continue;
                }

                var emailUnsubscribeGroup = _emailUnsubscribeGroupRepository.ReadByNotificationSendGroup(notificationSendGroupManaged);

                if (emailUnsubscribeGroup != null)
                {
                    int referenceId;
                    // Groups with no row, or with a missing or non-numeric ReferenceId, are left
                    // out of the result instead of being added as 0.
                    if (int.TryParse(emailUnsubscribeGroup.ReferenceId, out referenceId))
                    {
                        result.Add(referenceId);
                    }
                }
            }

            return result;
        }

    }
}
