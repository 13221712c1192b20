/*
 * Holds a patient's id, external id and birth date, all as strings.
 */
namespace AppService.Core.Models.FacilityPortal
{
    public class PatientHeaderDetailsDto
    {
        public string DateOfBirth { get; set; }
        public string ExternalId { get; set; }
        public string Id { get; set; }
    }
}
