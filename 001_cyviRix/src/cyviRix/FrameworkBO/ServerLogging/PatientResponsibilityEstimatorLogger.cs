using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using log4net;

namespace cyviRix.FrameworkBO.ServerLogging
{
    /// <summary>
    /// The patient responsibility estimator's own log4net logger ("PatientResponsibilityEstimator").
    /// </summary>
    public class PatientResponsibilityEstimatorLogger : IPatientResponsibilityEstimatorLogger
    {
        public ILog Instance()
        {
            return LogManager.GetLogger("PatientResponsibilityEstimator");
        }
    }
}
