namespace AppService.Core.Models.PatientResponsibilityEstimate
{
    public enum PREstatus
    {
        NoEligibilityTransmissionJobFound,
        NoInsurancePlanFound,
        NoJobSchedulesFound,
        NoProviderFound,
        Unknown
    }
}
