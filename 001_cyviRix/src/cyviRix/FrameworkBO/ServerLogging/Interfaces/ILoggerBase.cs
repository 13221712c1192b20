/*
 * Common shape of the logger interfaces: Instance() returns a log4net ILog.
 */
using log4net;

namespace cyviRix.FrameworkBO.ServerLogging.Interfaces {
    public interface ILoggerBase {
        ILog Instance();
    }
}
