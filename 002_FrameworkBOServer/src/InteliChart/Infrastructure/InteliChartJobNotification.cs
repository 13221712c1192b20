/*
 * Builds job notification settings from recipient rows. The first row supplies the failure and
 * success flags, and all rows together supply the distinct group and person ids. With no rows, or
 * when the first row has neither flag set, the object keeps its defaults: disabled, both flags
 * false and both lists null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Infrastructure
{
    public class InteliChartJobNotification
    {
        public bool IsEnabled { get; set; }

        public bool NotifyOnFailure { get; set; }

        public bool NotifyOnSuccess { get; set; }
        
        public List<Guid> Groups { get; set; }

        public List<Guid> Users { get; set; }

        public InteliChartJobNotification() { }

        /// <summary>
        /// For example, rows (G1, no person), (G1, P1) and (no group, P2), with failure
        /// notification on in the first row, give Groups [G1], Users [P1, P2] and IsEnabled true.
        /// </summary>
        public InteliChartJobNotification(IList<JobNotificationRecipientDto> recipients)
        {
            var firstRecipient = recipients?.FirstOrDefault();
            if (firstRecipient == null)
                return;

            if (firstRecipient.NotifyOnFailure || firstRecipient.NotifyOnSuccess)
            {
                NotifyOnFailure = firstRecipient.NotifyOnFailure;
                NotifyOnSuccess = firstRecipient.NotifyOnSuccess;
                Groups = GetRecipients(recipients);
                Users = GetUsers(recipients);
                // Enabled only when at least one group or user was found. The helpers return null
                // instead of an empty list, which is why the counts are null-checked.
                IsEnabled = (Groups?.Count ?? 0) > 0 || (Users?.Count ?? 0) > 0;
            }
        }

        private static List<Guid> GetRecipients(IEnumerable<JobNotificationRecipientDto> recipients)
        {
            var groups = new List<Guid>();

            foreach (var recipient in recipients)
            {
                if (!recipient.UserGroupUid.HasValue)
                    continue;

                // Skips duplicate ids and keeps them in first-seen order.
                if (!groups.Contains(recipient.UserGroupUid.Value))
                    groups.Add(recipient.UserGroupUid.Value);
            }

            // Returns null rather than an empty list when no row has a group.
            return groups.Count > 0 ? groups : null;
        }

        private static List<Guid> GetUsers(IEnumerable<JobNotificationRecipientDto> recipients)
        {
            var users = new List<Guid>();

            foreach (var recipient in recipients)
            {
                if (!recipient.PersonUid.HasValue)
                    continue;

                if (!users.Contains(recipient.PersonUid.Value))
                    users.Add(recipient.PersonUid.Value);
            }

            // Returns null rather than an empty list when no row has a person.
            return users.Count > 0 ? users : null;
        }
    }
}
