/*
 * Patient, payer and coverage details that go into a session request.
 */
namespace AppService.Core.Models.PatientResponsibilityEstimator.Partner
{
    public class PatientDetails
    {
        public string ClaimPayerId { get; set; }
        /// <summary>
        /// DateOfService and PatientDob are strings, so their format is not enforced here.
        /// </summary>
        public string DateOfService { get; set; }
        public string EligibilityPayerId { get; set; }
        public string EligibilityPayerName { get; set; }
        /// <summary>
        /// A bool, not the InsurancePlanProviderNetworkStatus enum.
        /// </summary>
        public bool InNetwork { get; set; }
        public string MedicarePart { get; set; }
        public string MemberId { get; set; }
        /// <summary>
        /// Both address lines are typed object, unlike the other address fields, which are strings.
        /// </summary>
        public object PatientAddressLine1 { get; set; }
        public object PatientAddressLine2 { get; set; }
        public string PatientCity { get; set; }
        public string PatientDob { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientGender { get; set; }
        public string PatientLastName { get; set; }
        public string PatientPhone { get; set; }
        public string PatientState { get; set; }
        public string PatientZipCode { get; set; }
        public string Relationship { get; set; }
        public string RemitPayerId { get; set; }
        public string ServiceType { get; set; }
    }
}
