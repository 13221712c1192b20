namespace cyviRix.FrameworkBO.Services.Notifications.OutboundNotificationSending
{
    using cyviRix.FrameworkBO.Services.Notifications.Models;
    using cyviRix.Prm.BusinessObject;

    /// <summary>
    /// Mapper to translate from NotificationSendGroup to EmailUnsubscribeGroupBase.Types
    /// </summary>
    public static class NotificationSendGroupMapper
    {
        /// <summary>
        /// Method to translate from <see cref="NotificationSendGroup"/> to <see cref="EmailUnsubscribeGroupBase.Types"/>
        /// </summary>
        /// <param name="sendGroup">
        /// sendGroup to translate, groups without an equivalent map to '<see cref="EmailUnsubscribeGroupBase.Types.UndefinedOrNew"/>'
        /// </param>
        /// <returns> the <see cref="EmailUnsubscribeGroupBase.Types"/> which equivalent to the <see cref="NotificationSendGroup"/> </returns>
        public static EmailUnsubscribeGroupBase.Types ToEmailUnsubscribeGroupType(NotificationSendGroup sendGroup)
        {
            // Marketing and statements are the only groups with their own unsubscribe type; every
            // other value, including ones added later, falls through to UndefinedOrNew.
            switch (sendGroup)
            {
                case NotificationSendGroup.Undefined:
                    return EmailUnsubscribeGroupBase.Types.UndefinedOrNew;

                case NotificationSendGroup.PatientMarketing:
                    return EmailUnsubscribeGroupBase.Types.PatientMarketing;

                case NotificationSendGroup.PatientStatements:
                    return EmailUnsubscribeGroupBase.Types.PatientStatements;

                // Portal messages share UndefinedOrNew with Undefined, so converting back with
                // FromEmailUnsubscribeGroupType returns Undefined, not PatientPortalMessage.
                case NotificationSendGroup.PatientPortalMessage:
                    return EmailUnsubscribeGroupBase.Types.UndefinedOrNew;
            }

            // Reached for any enum value not listed above, including numeric values cast into the
            // enum.
            return EmailUnsubscribeGroupBase.Types.UndefinedOrNew;
        }

        /// <summary>
        /// Method to translate from <see cref="EmailUnsubscribeGroupBase.Types"/> to <see cref="NotificationSendGroup"/>
        /// </summary>
        /// <param name="emailUnsubscribeGroup"> The email un subscribe group. </param>
        /// <returns> the <see cref="NotificationSendGroup"/> which equivalent to the <see cref="EmailUnsubscribeGroupBase.Types"/> </returns>
        public static NotificationSendGroup FromEmailUnsubscribeGroupType(EmailUnsubscribeGroupBase.Types emailUnsubscribeGroup)
        {
            // Only marketing and statements round-trip; UndefinedOrNew and any other type map to
            // Undefined.
            switch (emailUnsubscribeGroup)
            {
                case EmailUnsubscribeGroupBase.Types.PatientMarketing:
                    return NotificationSendGroup.PatientMarketing;
                
                case EmailUnsubscribeGroupBase.Types.PatientStatements:
                    return NotificationSendGroup.PatientStatements;
            }
            
            return NotificationSendGroup.Undefined;
        }
    }
}
