/*
 * Supplies the log4net ILog used for telehealth logging.
 */
using log4net;

namespace cyviRix.FrameworkBO.ServerLogging.Interfaces {
    public interface ITelehealthLogger {
        ILog Instance();
    }
}
