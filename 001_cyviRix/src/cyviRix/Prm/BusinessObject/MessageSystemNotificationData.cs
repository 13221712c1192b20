namespace cyviRix.Prm.BusinessObject
{
    /// <summary>The data of a system notification message (MessageDataXML of Message_System_Notification).</summary>
    public class MessageSystemNotificationData : MessageDataXml
    {
        public enum NotificationTypeEnum
        {
            Notification
        }

        public NotificationTypeEnum NotificationType { get; set; }
        public string Notification { get; set; }
    }
}
