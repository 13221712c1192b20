/*
 * Has one member, InNetwork, which is zero and therefore the default.
 */
namespace AppService.Core.Models.PatientResponsibilityEstimator.Partner
{
    public enum InsurancePlanProviderNetworkStatus
    {
        InNetwork
    }
}
