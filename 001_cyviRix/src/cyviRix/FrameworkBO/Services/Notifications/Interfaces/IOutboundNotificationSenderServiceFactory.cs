namespace cyviRix.FrameworkBO.Services.Notifications.Interfaces
{
    /// <summary>
    /// Implementation class is defined in FrameworkBOBootstrapper.
    /// </summary>
    public interface IOutboundNotificationSenderServiceFactory
    {
        /// <summary>
        /// transmissionType selects the sender implementation.
        /// </summary>
        IOutboundNotificationSenderService GetSender(string transmissionType);
    }
}
