/*
 * One notification from the reply; the outage mapping reads only Text and LevelText, and LevelText
 * picks the outage group.
 */
namespace FrameworkBO.Server.SystemStatus
{
    public class NotificationsDto
    {
        public string Subject { get; set; }

        public string Text { get; set; }

        public string LevelText { get; set; }

        public string notificationTypeReferenceId { get; set; }

        public string CreatedBy { get; set; }

        public string InternalNote { get; set; }

        public string DepartmentName { get; set; }
    }
}
