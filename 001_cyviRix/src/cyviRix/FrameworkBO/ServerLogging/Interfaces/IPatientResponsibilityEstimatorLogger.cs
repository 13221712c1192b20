/*
 * Supplies the log4net ILog used for patient responsibility estimator logging.
 */
using log4net;

namespace cyviRix.FrameworkBO.ServerLogging.Interfaces {
    public interface IPatientResponsibilityEstimatorLogger {
        ILog Instance();
    }
}
