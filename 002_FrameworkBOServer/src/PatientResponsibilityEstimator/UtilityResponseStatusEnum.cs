/*
 * Lists utility outcome codes. Undefined comes first, so it is the default zero value.
 */
namespace FrameworkBO.Server.PatientResponsibilityEstimator
{
    public enum UtilityResponseStatusEnum
    {
        Undefined
      , Success
      , PatientNotFound
      , InsuranceNotFound
      , ProviderNotFound
      , EmedixCredentialsNotFound
      , EligibilityFailed
    }
}
