using cyviRix.Framework.CustomAttributes;

namespace cyviRix.FrameworkBO.Interfaces.ClientEndpoints
{
    /// <summary>
    /// Defines interface for client proxy to invoke granular commands to the patient responsibility estimator
    /// server-side service.
    /// </summary>
    [WcfDependencyInjection]
    public interface IPatientResponsibilityEstimatorEndpoint
    {
        /// <summary>
        /// Indicates whether the patient responsibility estimator service is licensed or not.
        /// </summary>
        bool IsLicensed();
    }
}
