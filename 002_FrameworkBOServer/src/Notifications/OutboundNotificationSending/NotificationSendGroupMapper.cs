/*
 * Converts between notification send groups and email unsubscribe group types in both directions,
 * using stateless switch statements. The two directions are not inverses of each other, so a value
 * mapped one way and then back can come out as a different group.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.Notifications.OutboundNotificationSending
{
    public static class NotificationSendGroupMapper
    {
        public static EmailUnsubscribeGroupBase.Types ToEmailUnsubscribeGroupType(NotificationSendGroup sendGroup)
        {
            switch (sendGroup)
            {
                case NotificationSendGroup.CountrySponsor:
                    return EmailUnsubscribeGroupBase.Types.CountrySponsor;
                case NotificationSendGroup.InvestigationCenter:
                    return EmailUnsubscribeGroupBase.Types.InvestigationCenter;
                case NotificationSendGroup.Member:
                    return EmailUnsubscribeGroupBase.Types.Member;
                case NotificationSendGroup.Patient:
                    return EmailUnsubscribeGroupBase.Types.CountrySponsor;
                // Any send group without its own case, including a number cast to the enum that
                // names no member, falls through to CountrySponsor.
                default:
                    return EmailUnsubscribeGroupBase.Types.CountrySponsor;

            }
        }

        /// <summary>
        /// Only InvestigationCenter and Member come back as themselves. Every other unsubscribe
        /// type, including CountrySponsor itself, reaches the default and yields CountrySponsor.
        /// </summary>
        public static NotificationSendGroup FromEmailUnsubscribeGroupType(EmailUnsubscribeGroupBase.Types emailUnsubscribeGroup)
        {
            switch (emailUnsubscribeGroup)
            {
                case EmailUnsubscribeGroupBase.Types.InvestigationCenter:
                    return NotificationSendGroup.InvestigationCenter;
                case EmailUnsubscribeGroupBase.Types.Member:
                    return NotificationSendGroup.Member;
                default:
                    return NotificationSendGroup.CountrySponsor;
            }
        }
    }
}
