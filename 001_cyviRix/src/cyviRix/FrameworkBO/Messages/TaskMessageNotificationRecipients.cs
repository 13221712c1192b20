/*
 * Holds user and group ids to notify; both lists start empty, not null.
 */
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Messages
{
    public class TaskMessageNotificationRecipients
    {
        public List<Guid> Groups { get; set; } = new List<Guid>();

        public List<Guid> Users { get; set; } = new List<Guid>();
    }
}
