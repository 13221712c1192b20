/*
 * Maps notification send groups to the integer reference ids stored on their unsubscribe group
 * records. GetReferenceId resolves one group and falls back to 0 when there is no record, no id,
 * or an id that is not an integer. GetListOfUnubscribeGroupReferenceIds gathers ids for a set of
 * groups to manage plus the current group. It skips Unknown and groups without an id.
 */
using System.Collections.Generic;
using System.Linq;
using FrameworkBO.Server.Email.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.Email
{
    public class EmailUnsubscribeGroupReferenceIdMapper : IEmailUnsubscribeGroupReferenceIdMapper
    {
        private readonly IEmailUnsubscribeGroupRepository _emailUnsubscribeGroupRepository;

        public EmailUnsubscribeGroupReferenceIdMapper(
            IEmailUnsubscribeGroupRepository emailUnsubscribeGroupRepository
        )
        {
            _emailUnsubscribeGroupRepository = emailUnsubscribeGroupRepository;
        }

        /// <summary>
        /// Zero means no usable reference id: a stored "abc" or an empty id both give 0, while "42"
        /// gives 42.
        /// </summary>
        public int GetReferenceId(NotificationSendGroup notificationSendGroup)
        {
            var emailSuppressionGroup = _emailUnsubscribeGroupRepository.ReadByNotificationSendGroup(
                notificationSendGroup
            );
            if (emailSuppressionGroup == null
                || string.IsNullOrEmpty(emailSuppressionGroup.ReferenceId)
               )
            {
                return 0;
            }

            int referenceId;
            if (!int.TryParse(emailSuppressionGroup.ReferenceId, out referenceId))
            {
                return 0;
            }

            return referenceId;
        }

        /// <summary>
        /// A null management list means every enum value, including Unknown, which the loop later
        /// skips. A supplied list is copied, so appending the current group leaves the caller's
        /// list unchanged.
        /// </summary>
        public List<int> GetListOfUnubscribeGroupReferenceIds(
            NotificationSendGroup notificationSendGroup,
            List<NotificationSendGroup> notificationSendGroupsForManagement
        )
        {
            var unsubscribeGroupReferenceIdList = new List<int>();

            var forManageNotificationSendGroupList = new List<NotificationSendGroup>();
            if (notificationSendGroupsForManagement == null)
            {
                forManageNotificationSendGroupList = new List<NotificationSendGroup>(
                    System.Enum.GetValues(typeof(NotificationSendGroup))
                        .OfType<NotificationSendGroup>());
            }
            else
            {
                foreach (var notificationSendGroupToManage in notificationSendGroupsForManagement)
                {
                    forManageNotificationSendGroupList.Add(notificationSendGroupToManage);
                }
            }

            // The current group is appended only if absent. Duplicates already in the caller's
            // list are kept and can yield repeated ids.
            if (!forManageNotificationSendGroupList.Contains(notificationSendGroup))
            {
                forManageNotificationSendGroupList.Add(notificationSendGroup);
            }

            foreach (var aNotificationSendGroup in forManageNotificationSendGroupList)
            {
                if (aNotificationSendGroup == NotificationSendGroup.Unknown)
                {
                    continue;
                }

                var emailSuppressionGroup = _emailUnsubscribeGroupRepository.ReadByNotificationSendGroup(
                    aNotificationSendGroup
                );
                if (emailSuppressionGroup == null
                    || string.IsNullOrEmpty(emailSuppressionGroup.ReferenceId)
                   )
                {
                    continue;
                }

                // Unlike GetReferenceId, this uses int.Parse, so a non-numeric stored id throws
                // FormatException here instead of being skipped.
                unsubscribeGroupReferenceIdList.Add(
                    int.Parse(
                        emailSuppressionGroup.ReferenceId
                    )
                );
            }

            return unsubscribeGroupReferenceIdList;
        }
    }
}
