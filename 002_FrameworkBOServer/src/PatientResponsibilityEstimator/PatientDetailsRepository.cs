/*
 * Gathers the patient, address, insurance and payer fields needed for a responsibility estimate,
 * using a single object context. GetPatientDetails loads the patient and the account insurance by
 * the ids in the request. It then fills each field of the result, calling the helper methods for
 * the payer id, service type, network status and Medicare part. It returns null when the patient
 * is not found. A missing address or phone becomes empty strings, a missing gender becomes "U",
 * and the claim payer id is also used as the remit payer id.
 */
using System;
using AppService.Core.Models.PatientResponsibilityEstimator.Partner;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Extensions;
using cyviRix.FrameworkBO.Interfaces;

namespace FrameworkBO.Server.PatientResponsibilityEstimator
{
    public class PatientDetailsRepository : IPatientDetailsRepository
    {
        private readonly IAppServerDbContext _appServerDbContext;

        public PatientDetailsRepository(IAppServerDbContext appServerDbContext)
        {
            _appServerDbContext = appServerDbContext;
        }

        public PatientDetails GetPatientDetails(PatientDetailsRequest request)
        {
            // Every lookup and navigation-property read happens inside this block, before the
            // context is disposed at its end.
            using (var objectContext = _appServerDbContext.GetDefaultObjectContext("PatientDetailsRepository.GetPatientDetails"))
            {
                var patient = objectContext.GetObject<Patient>(request.PatientUid);
                if (patient == null)
                {
                    // Returning here means no insurance lookup is attempted for an unknown
                    // patient.
                    return null;
                }
                var person = patient.Person;
                var address = person.Address1;

                var accountInsurance = objectContext.GetObject<AccountInsurance>(request.AccountInsuranceUid);
                var personInsurancePlan = accountInsurance.PersonInsurancePlan;
                var payerDetails = accountInsurance.PersonInsurancePlan.InsurancePlan.InsuranceCarrier;
                // Empty when the plan, its insurance plan or the carrier's electronic payer is
                // missing, so both payer-id fields can be empty strings.
                string claimPayerId = GetClaimPayerId(personInsurancePlan);
                // The remit id is a copy of the claim id. For example, an electronic payer org id
                // of "X1" puts "X1" in both ClaimPayerId and RemitPayerId.
                string remitPayerId = claimPayerId;
                
                // Both the birthdate and the date of service are written with the "o" round-trip
                // format specifier, which gives an ISO 8601 string.
                return new PatientDetails
                {
                    PatientFirstName = person.FirstName,
                    PatientLastName = person.LastName,
                    PatientDob = person.Birthdate.ToString("o"),
                    PatientGender = person.Gender != null ? person.Gender.ANSICode : "U",
                    PatientAddressLine1 = address != null ? address.Address1 : "", 
                    PatientAddressLine2 = address != null ? address.Address2 : "", 
                    PatientCity = address != null ? address.City : "", 
                    PatientState = address != null ? address.State : "", 
                    PatientZipCode = address != null ? address.Zip : "", 
                    PatientPhone = person.Phone1 != null ? person.Phone1.PhoneNumber : "",
                    EligibilityPayerId = payerDetails.EligibilityPayer.PayerOrgID,
                    EligibilityPayerName = payerDetails.EligibilityPayer.Name,
                    ClaimPayerId = claimPayerId,
                    RemitPayerId = remitPayerId,
                    MemberId = personInsurancePlan.PlanMemberID,
                    Relationship = accountInsurance.Relationship.Name,
                    ServiceType = GetServiceType(),
                    DateOfService = request.DateOfService.ToString("o"),
                    InNetwork = GetInNetwork(personInsurancePlan, request.ProviderUid),
                    MedicarePart = GetMedicarePart(personInsurancePlan)
                };
            }
        }
        /// <summary>
        /// Every call returns the same fixed code, whatever the patient, plan or request.
        /// </summary>
        public string GetServiceType()
        {
            return "30";
        }
        /// <summary>
        /// Reads the carrier's electronic payer org id, guarding each step except the carrier
        /// itself, and falls back to string.Empty.
        /// </summary>
        public string GetClaimPayerId(PersonInsurancePlan personInsurancePlan)
        {
            if (personInsurancePlan != null && personInsurancePlan.InsurancePlan!= null && personInsurancePlan.InsurancePlan.InsuranceCarrier.ElectronicPayer != null)
            {
                return personInsurancePlan.InsurancePlan.InsuranceCarrier.ElectronicPayer.PayerOrgID;
            }

            return string.Empty;
        }
        public string GetRemitPayerId()
        {
            return "";
        }

        /// <summary>
        /// True only when the plan reports InNetwork for the given provider; every other network
        /// status yields false.
        /// </summary>
        public bool GetInNetwork(PersonInsurancePlan personInsurancePlan, Guid claimingProviderUid)
        {
            var providerNetworkStatus = personInsurancePlan.InsurancePlan.GetNetworkStatus(claimingProviderUid);

            return providerNetworkStatus == InsurancePlanProviderNetworkStatus.InNetwork;
        }


        /// <summary>
        /// Maps the carrier's account type ANSI code to a Medicare part: "MA" gives "A", "MB" gives
        /// "B", and any other code, or a missing plan, account type or code, gives "NA".
        /// </summary>
        public string GetMedicarePart(PersonInsurancePlan personInsurancePlan)
        {
            var medicarePart = "NA";
            if (personInsurancePlan != null && personInsurancePlan.InsurancePlan != null && personInsurancePlan.InsurancePlan.InsuranceCarrier.AccountType != null && personInsurancePlan.InsurancePlan.InsuranceCarrier.AccountType.ANSICode !=null)
            {
                var servicePlanType = personInsurancePlan.InsurancePlan.InsuranceCarrier.AccountType.ANSICode;
                if (servicePlanType == "MA")
                {
                    return "A";
                }

                if (servicePlanType == "MB")
                {
                    return "B";
                }
            }

            return medicarePart;

        }
    }
}
