/*
 * Supplies the log4net ILog used for document-linking logging.
 */
using log4net;

namespace cyviRix.FrameworkBO.ServerLogging.Interfaces {
    public interface IAiDocumentLinkingLogger {
        ILog Instance();
    }
}
