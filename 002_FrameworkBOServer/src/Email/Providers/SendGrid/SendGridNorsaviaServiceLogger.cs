/*
 * Exposes one static debug method that writes to a shared log4net logger named for the SendGrid
 * Norsavia service.
 */
using cyviRix.Framework.Util;
using log4net;

namespace FrameworkBO.Server.Email.Providers.SendGrid
{
    public static class SendGridNorsaviaServiceLogger
    {
        private static ILog _logger = Logging.GetLogger("SendGridNorsaviaService");

        public static void Debug(object message)
        {
            _logger.Debug(message);
        }
    }
}
