/*
 * Sets up notification logging by opening a default object context and passing it to
 * Log4NetNotificationLogger under the name "NotificationLogging". Setup does nothing when no
 * database context was supplied.
 */
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;

namespace FrameworkBO.Server.ServerLogging.NotificationLogging
{
    public class NotificationLoggerSetup : INotificationLoggerSetup
    {
        private readonly IAppServerDbContext appServerDbContext;

        public NotificationLoggerSetup(IAppServerDbContext appServerDbContext)
        {
            this.appServerDbContext = appServerDbContext;
        }

        public void Setup()
        {
            if (this.appServerDbContext == null) return;
            // The object context lives only for the CreateWithLoggingLevel call and is disposed
            // right after it.
            using (var objectContext = this.appServerDbContext.GetDefaultObjectContext("NotificationLoggerSetup.Setup", null))
            {
                Log4NetNotificationLogger.CreateWithLoggingLevel(objectContext, "NotificationLogging");
            }
        }
    }
}
