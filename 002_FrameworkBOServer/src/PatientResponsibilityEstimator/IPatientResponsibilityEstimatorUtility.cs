/*
 * Declares the estimator workflow helpers: gathering details, and turning a session creation
 * request into either a utility request or a post-session utility response. It also reads service
 * provider and printing details, which need no arguments.
 */
using AppService.Core.Models.PatientResponsibilityEstimate.Service;
using AppService.Core.Models.PatientResponsibilityEstimator.Partner;

namespace FrameworkBO.Server.PatientResponsibilityEstimator
{
    public interface IPatientResponsibilityEstimatorUtility
    {
        GetGatherDetailsResponse ProcessGetGatherDetailsRequest(GetGatherDetailsRequest request);

        UtilityResponse GetPatientResponsibilityEstimatorPostSessionRequest(CreateSessionRequest request);
        
        UtilityRequest ProcessCreateSessionRequest(CreateSessionRequest request);

        ServiceProviderDetails GetServiceProviderDetails();

        PrintingDetails GetPrintingDetails();
    }
}
