/*
 * Declares insurance eligibility handling for a person insurance plan and provider. It builds a
 * request, reads eligibility within a day limit that defaults to 3, renews eligibility, and waits
 * for a renewal. The Validate methods take the result DTO by ref, so they can update it while
 * returning the validated object. GetEligibilityWaitTime fills in the loop count and pause seconds
 * by ref.
 */
using AppService.Core.Models.PatientResponsibilityEstimate;
using FrameworkBO.Server.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Threading;
using static AppService.Core.Models.PatientResponsibilityEstimate.PatientEligibilityDto;
using FrameworkBO.Server.PatientResponsibilityEstimator;

namespace FrameworkBO.Server.Interfaces.PatientResponsibilityEstimator
{
    public interface IPatientEligibilityRepository
    {
        EligibilityRequest CreateRequest(ObjectContext oc, Guid personInsurancePlanUid, Guid providerUid);
        PatientEligibilityDto GetCurrentEligibility(Guid personInsurancePlanUid, Guid providerUid, int maxEligibilityDays = 3);
        PatientEligibilityDto GetEligibility(Guid personInsurancePlanUid, Guid providerUid, int maxEligibilityDays = 3);
        void GetEligibilityWaitTime(ref int maxLoopCount, ref int maxPauseSeconds);
        PatientEligibilityDto RenewEligibility(Guid personInsurancePlanUid, Guid providerUid);
        JobSchedule ValidateJobSchedule(ObjectContext oc, ref PatientEligibilityDto preDto);
        PersonInsurancePlan ValidatePersonInsurancePlan(ObjectContext oc, Guid personInsurancePlanUid, ref PatientEligibilityDto preDto);
        Provider ValidateProvider(ObjectContext oc, Guid providerUid, ref PatientEligibilityDto preDto);
        void WaitForEligibilityRenewal(ref PatientEligibilityDto preDto);
    }
}
