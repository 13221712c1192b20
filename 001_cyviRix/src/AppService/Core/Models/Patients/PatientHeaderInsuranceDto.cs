/*
 * Pairs a name with an eligibility status stored as a plain int.
 */
namespace AppService.Core.Models.Patients
{
    public class PatientHeaderInsuranceDto
    {
        public int EligibilityStatus { get; set; }
        public string Name { get; set; }
    }
}
