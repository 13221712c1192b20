/*
 * Supplies the log4net ILog used for care-management logging.
 */
using log4net;

namespace cyviRix.FrameworkBO.ServerLogging.Interfaces {
    public interface ICareManagementLogger {
        ILog Instance();
    }
}
