namespace cyviRix.FrameworkBO.Util.NotificationService
{
    /// <summary>
    /// The sender a service site's notification emails go out as, with the practice-wide defaults.
    /// </summary>
    public class ServiceSite
    {
        public string FromEmail { get; set; }
        public string FromName { get; set; }
        public string DefaultFromEmail { get; set; }
        public string DefaultFromName { get; set; }
    }
}
