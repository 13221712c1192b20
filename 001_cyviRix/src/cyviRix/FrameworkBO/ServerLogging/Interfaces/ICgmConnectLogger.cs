/*
 * Supplies the log4net ILog that this logger name identifies.
 */
using log4net;

namespace cyviRix.FrameworkBO.ServerLogging.Interfaces {
    public interface ICgmConnectLogger {
        ILog Instance();
    }
}
