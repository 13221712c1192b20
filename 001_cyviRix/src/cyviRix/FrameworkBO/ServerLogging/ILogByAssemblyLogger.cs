/*
 * Supplies a log4net ILog instance through Instance().
 */
using log4net;

namespace cyviRix.FrameworkBO.ServerLogging {
    public interface ILogByAssemblyLogger {
        ILog Instance();
    }
}
