/*
 * Describes an unsubscribe group by key, name and description, and links it to a notification send
 * group and a ReferenceId string.
 */
using System;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Repositories.Models
{
    public class EmailUnsubscribeGroupDto
    {
        public Guid EmailUnsubscribeGroupUid { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public NotificationSendGroup NotificationSendGroup { get; set; }

        public string ReferenceId { get; set; }
    }
}
