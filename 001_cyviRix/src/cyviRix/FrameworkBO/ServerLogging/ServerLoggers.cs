using log4net;

namespace cyviRix.FrameworkBO.ServerLogging
{
    /// <summary>
    /// The server's named log4net loggers for features that log on their own ("SendDocuments").
    /// </summary>
    public static class ServerLoggers
    {
        public static ILog SendDocumentsLogger()
        {
            return LogManager.GetLogger("SendDocuments");
        }
    }
}
