/*
 * When Setup runs, installs the log4net notification logger, reading its level through a default
 * object context from the injected provider. A null provider leaves NotificationLogger.Current
 * unchanged. The context is disposed once CreateWithLoggingLevel returns. That call uses the
 * ObjectContext overload, so lookup exceptions propagate to the caller of Setup.
 */
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using FrameworkBO.MobileNeo;

namespace cyviRix.FrameworkBO.Util.Notifications.NotificationLogging
{
    public class NotificationLoggerSetup : INotificationLoggerSetup
    {
        private readonly IDBContextProvider dbContextProvider;

        public NotificationLoggerSetup(IDBContextProvider dbContextProvider)
        {
            this.dbContextProvider = dbContextProvider;
        }

        public void Setup()
        {
            if (dbContextProvider == null)
            {
                return;
            }

            using (var objectContext = this.dbContextProvider.GetDefaultObjectContext("NotificationLoggerSetup.Setup"))
            {

                Log4NetNotificationLogger.CreateWithLoggingLevel(objectContext, "NotificationLogging");
            } 
        }
    }
}
