namespace cyviRix.Prm.BusinessObject
{
    /// <summary>The data of a system notification message (MessageDataXML of Message_System_Notification).</summary>
    public class MessageSystemNotificationData : MessageDataXml
    {
        public enum NotificationTypeEnum
        {
            Notification
        }

        private NotificationTypeEnum notificationType;
        private string notification;

        /// <summary>Each value set is written back to the message row, as the creator of a notification sets them and saves.</summary>
        public NotificationTypeEnum NotificationType { get { return notificationType; } set { notificationType = value; SetChanged(); } }
        public string Notification { get { return notification; } set { notification = value; SetChanged(); } }
    }
}
