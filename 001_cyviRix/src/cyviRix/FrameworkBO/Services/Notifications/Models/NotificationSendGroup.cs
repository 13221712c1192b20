/*
 * Lists the groups a notification can be sent under, each with a Description attribute holding its
 * display text.
 */
using System.ComponentModel;

namespace cyviRix.FrameworkBO.Services.Notifications.Models
{
    public enum NotificationSendGroup
    {
        /// <summary>
        /// Undefined is pinned to 0, so a default NotificationSendGroup is Undefined. Each later
        /// member counts up by one, so PatientMarketing is 1 and TestPatientPortal is 16. Inserting
        /// or reordering members changes these numbers for any stored values.
        /// </summary>
        [Description("Undefined")] Undefined = 0,
        [Description("Patient Marketing")] PatientMarketing,
        [Description("Patient Statement")] PatientStatements,
        [Description("Patient Portal Message")] PatientPortalMessage,
        [Description("Patient Message")] PatientMessage,
        [Description("Unknown")] Unknown,
        [Description("None")] None,
        [Description("Undetermined")] Undetermined,
        [Description("Global Unsubscribe")] GlobalUnsubscribe,
        [Description("Patient")] Patient,
        [Description("Responsible Party")] ResponsibleParty,
        [Description("Prm Entity")] PrmEntity,
        [Description("Member")] Member,
        [Description("Investigation Center")] InvestigationCenter,
        [Description("Country Sponsor")] CountrySponsor,
        [Description("Ready For Email Notification")] ReadyForEmailNotification,
        [Description("Test Patient Portal")] TestPatientPortal
    }
}
