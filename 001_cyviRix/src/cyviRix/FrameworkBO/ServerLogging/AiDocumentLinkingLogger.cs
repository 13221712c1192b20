using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using log4net;

namespace cyviRix.FrameworkBO.ServerLogging
{
    /// <summary>
    /// AI document linking's own log4net logger ("AiDocumentLinking"), so its output can be routed separately.
    /// </summary>
    public class AiDocumentLinkingLogger : IAiDocumentLinkingLogger
    {
        public ILog Instance()
        {
            return LogManager.GetLogger("AiDocumentLinking");
        }
    }
}
