/*
 * Names a job and whether to notify on failure or on success. It points at a person and a user
 * group, each through a nullable id plus name strings.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class JobNotificationRecipientDto
    {
        public string JobName { get; set; }
        public bool NotifyOnFailure { get; set; }
        public bool NotifyOnSuccess { get; set; }
        public string PersonLastName { get; set; }
        public string PersonFirstName { get; set; }
        public Guid? PersonUid { get; set; }
        public string UserGroupName { get; set; }
        public Guid? UserGroupUid { get; set; }
    }
}
