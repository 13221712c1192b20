/*
 * Declares the data source for responsibility estimates. It supplies full patient details for a
 * request, plus payer id, network status for a claiming provider and Medicare part for each
 * insurance plan. It also has parameterless getters for the service type and the remit payer id.
 */
using AppService.Core.Models.PatientResponsibilityEstimator.Partner;
using cyviRix.Prm.BusinessObject;
using System;
using PatientDetails = AppService.Core.Models.PatientResponsibilityEstimator.Partner.PatientDetails;

namespace FrameworkBO.Server.PatientResponsibilityEstimator
{
    public interface IPatientDetailsRepository
    {
        PatientDetails GetPatientDetails(PatientDetailsRequest request);

        string GetServiceType();

        string GetClaimPayerId(PersonInsurancePlan personInsurancePlan);

        string GetRemitPayerId();

        bool GetInNetwork(PersonInsurancePlan personInsurancePlan, Guid claimingProviderUid);

        string GetMedicarePart(PersonInsurancePlan personInsurancePlan);
    }
}
