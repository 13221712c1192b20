namespace cyviRix.FrameworkBO.Services.Notifications.Models
{
    /// <summary>
    /// Whether this database is a test one and whether e-mail sending is enabled, for it and for test databases.
    /// </summary>
    public class EmailNotificationPermissionsDto
    {
        public bool IsTestDatabase { get; set; }
        public bool IsSendingEnabled { get; set; }
        public bool IsSendingEnabledForTestDatabase { get; set; }
    }
}
